/*
 * Extends the text box so that the rendered element's name attribute can be removed on the client,
 * and marks elements that are not text areas with a textbox role.
 */
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  public class KendoComplexTextBoxControl : KendoTextBoxControl
  {

    public bool WithoutName { get; set; }

    protected override void OnPreRender(System.EventArgs e)
    {
      base.OnPreRender(e);
      if (WithoutName)
      {
        // Registers client script that removes the name attribute. A form field without a name is
        // not sent when the browser submits the form.
        JsArgumentsHelper.AddSimpleJs(Page, "$('#" + ClientID + "').removeAttr('name')", true);
      }
    }

    protected override void Render(System.Web.UI.HtmlTextWriter writer)
    {

      SetStyles();
      if (!IsTextArea)
      {
        Attributes["role"] = "textbox";
      }
      base.Render(writer);
    }
  }
}
