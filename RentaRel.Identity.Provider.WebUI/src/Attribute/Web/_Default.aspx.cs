/*
 * Attribute editing start page, restricted to role VIP_ATTR_EDT, that shows a stored request
 * validation error and registers a text length helper script.
 */
using System;
using System.Security.Permissions;
using System.Text;
using RentaRel.Framework.Web;
using RentaRel.Identity.Provider.WebUI.Resources;

namespace Attribute.Web
{
	public class _Default : BasePage
	{
		protected RentaRel.Identity.Provider.WebControls.Attribute.Attribute.AttributeNavigationControl AttributeNavigationControl1;

		[PrincipalPermissionAttribute(SecurityAction.Demand, Role = "VIP_ATTR_EDT")]
		protected void Page_Load(object sender, EventArgs e)
		{
			if (Session["ValidateRequestError"] != null)
			{
				AddErrorMessage(Session["ValidateRequestError"].ToString());
				// Removed once shown, so the message appears on one load only.
				Session.Remove("ValidateRequestError");
			}

			StringBuilder l_script = new StringBuilder();
			l_script.Append("function isMaxLength(txtBox,nLenght) {");
			l_script.Append(" if(txtBox) { ");
			// True when the value length is at most nLenght; with no text box the function returns
			// undefined.
			l_script.Append("     return ( txtBox.value.length <=nLenght);");
			l_script.Append(" }");
			l_script.Append("}");
			ClientScript.RegisterClientScriptBlock(this.GetType(), "txtLength", l_script.ToString(), true);
		}
	}
}
