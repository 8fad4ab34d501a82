using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web
{
  /// <summary>
  /// Page base collecting error, warning and information messages from the page and its controls and
  /// showing them at the top of the page form.
  /// </summary>
  public class BasePage : Page
  {
    private readonly List<KeyValuePair<string, string>> m_messages = new List<KeyValuePair<string, string>>();

    public void AddErrorMessage(string a_message) => m_messages.Add(new KeyValuePair<string, string>("CSS_Error", a_message));

    public void AddWarningMessage(string a_message) => m_messages.Add(new KeyValuePair<string, string>("CSS_Warning", a_message));

    public void AddInfoMessage(string a_message) => m_messages.Add(new KeyValuePair<string, string>("CSS_Info", a_message));

    protected override void OnPreRenderComplete(System.EventArgs e)
    {
      base.OnPreRenderComplete(e);
      if (m_messages.Count == 0 || Form == null)
      {
        return;
      }
      var panel = new Panel { CssClass = "CSS_Messages" };
      foreach (var message in m_messages)
      {
        panel.Controls.Add(new Literal { Text = "<div class=\"" + message.Key + "\">" + HttpUtility.HtmlEncode(message.Value) + "</div>" });
      }
      Form.Controls.AddAt(0, panel);
    }
  }
}
