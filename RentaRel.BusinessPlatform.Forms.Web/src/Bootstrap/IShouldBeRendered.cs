/*
 * Lets a control inside a Row's cells tell the Row whether to render.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.Bootstrap
{
    public interface IShouldBeRendered
    {
        bool ShouldBeRendered { get; }
    }
}
