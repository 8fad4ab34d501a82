using System.Web;
using System.Web.UI;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// On a duplicated session the page is shown locked: its form fields are disabled, so nothing is
  /// posted from the second copy.
  /// </summary>
  public class LockFormAction : IOnDuplicateActionProvider
  {
    public void OnInitAction(Page a_oPage, HttpContext a_oContext)
    {
    }

    public void OnCreateChildControlAction(Page a_oPage, HttpContext a_oContext)
    {
    }

    public void OnRenderAction(HtmlTextWriter a_writer, Page a_oPage, HttpContext a_oContext)
    {
      a_writer.Write("<script type=\"text/javascript\">(function(){var e=document.forms.length?document.forms[0].elements:[];for(var i=0;i<e.length;i++){e[i].disabled=true;}})();</script>");
    }
  }
}
