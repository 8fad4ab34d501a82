/*
 * An auto-complete entry carrying just a settable Text string.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IAutoCompleteItem
    {
        string Text { get; set; }
    }
}
