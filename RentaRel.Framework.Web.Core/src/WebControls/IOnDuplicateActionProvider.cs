/*
 * Declares three void callbacks named for page init, child-control creation and render; each
 * receives the Page and HttpContext.
 */
using System.Web;
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	public interface IOnDuplicateActionProvider
	{
		void OnInitAction(Page a_oPage, HttpContext a_oContext);
		void OnRenderAction(HtmlTextWriter a_writer, Page a_oPage, HttpContext a_oContext);
		void OnCreateChildControlAction(Page a_oPage, HttpContext a_oContext);
	}
}
