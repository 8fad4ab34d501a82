/*
 * Holds a read-write flag, ShoudlRender, that tells whether the object should render.
 */
namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IPartialRender
    {
        bool ShoudlRender { get; set; }
    }
}
