/*
 * Two CSS class names: one normal and one for the read-only state.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface ICssClass
    {
        string CssClass { get; set; }

        string CssClassReadOnly { get; set; }
    }
}
