/*
 * Exposes a CSS folder string that callers can read but not set.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface ICssFolder
    {
        string CssFolder { get; }
    }
}
