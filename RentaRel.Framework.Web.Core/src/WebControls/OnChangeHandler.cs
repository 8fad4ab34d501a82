/*
 * Void callback that receives a control's client ID and a selected value, both as strings.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public delegate void OnChangeHandler(string a_strAspControlClientID, string a_strSelectedValue);
}
