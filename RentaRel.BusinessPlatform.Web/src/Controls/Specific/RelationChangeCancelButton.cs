/*
 * Cancel link for a popup that shows a localized label and calls VBP.ClosePopup on click, with an
 * href that does not navigate.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Web.Controls;

namespace RentaRel.BusinessPlatform.Web.Controls.Specific
{
	public class RelationChangeCancelButton : LinkButtonWithIcon
	{
		protected override void OnPreRender(System.EventArgs e)
		{
			Text = Localization.Cancel;
			Attributes["onclick"] = "return VBP.ClosePopup();";
			Attributes["href"] = "javascript:";
			base.OnPreRender(e);
		}
	}
}
