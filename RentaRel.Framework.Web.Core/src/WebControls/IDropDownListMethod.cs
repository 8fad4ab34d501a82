/*
 * Handles a postback for a given drop-down, using its event argument string.
 */
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDropDownListMethod
    {
        void HandlePostBack(IDropDownList a_oControl, string a_eventArgument);
    }
}
