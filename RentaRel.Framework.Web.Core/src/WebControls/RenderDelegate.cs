/*
 * Void callback that receives the HtmlTextWriter to write output to.
 */
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	public delegate void RenderDelegate(HtmlTextWriter a_writer);
}
