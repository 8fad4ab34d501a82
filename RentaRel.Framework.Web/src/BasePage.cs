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

    private WebControls.UserMessagesControl m_userMessagesControl;

    /// <summary>
    /// The page's message area; once a page asks for it, the messages are shown there.
    /// </summary>
    public WebControls.UserMessagesControl UserMessagesControl => m_userMessagesControl ??= new WebControls.UserMessagesControl();

    /// <summary>
    /// The page asks the browser once per session for its available screen size (posted back to the page and kept
    /// in the session as CLIENT_INFO, width and height); pages that must not be posted to again turn this off.
    /// </summary>
    public bool GetClientInfo { get; set; } = true;

    private const string CLIENT_INFO = "CLIENT_INFO";

    protected override void OnInit(System.EventArgs e)
    {
      base.OnInit(e);
      // The size post gets no page content.
      if (GetClientInfo && Context.Session != null && Session[CLIENT_INFO] == null && Request.Form["AVAILABLE_WIDTH"] != null)
      {
        Session[CLIENT_INFO] = new[] { int.Parse(Request.Form["AVAILABLE_WIDTH"]), int.Parse(Request.Form["AVAILABLE_HEIGHT"]) };
        Response.End();
      }
    }

    protected override void OnPreRender(System.EventArgs e)
    {
      if (GetClientInfo && Context.Session != null && Session[CLIENT_INFO] == null)
      {
        ClientScript.RegisterStartupScript(typeof(BasePage), CLIENT_INFO, "<script type=\"text/javascript\">var r = new XMLHttpRequest(); r.open('POST', '" +
          HttpUtility.JavaScriptStringEncode(Request.Path) + "'); r.setRequestHeader('Content-Type', 'application/x-www-form-urlencoded'); " +
          "r.send('AVAILABLE_WIDTH=' + screen.availWidth + '&AVAILABLE_HEIGHT=' + screen.availHeight);</script>");
      }
      base.OnPreRender(e);
    }

    /// <summary>
    /// Style sheet and script tags of the page's layout.
    /// </summary>
    public virtual string RegisterLayout() => string.Empty;

    // Once the view state is saved: a panel put first in the form before would shift the saved state of the form's
    // controls, so the page's controls lost their state on the next post.
    protected override void OnSaveStateComplete(System.EventArgs e)
    {
      base.OnSaveStateComplete(e);
      if (m_messages.Count == 0 || Form == null)
      {
        return;
      }
      var panel = m_userMessagesControl ?? new Panel { CssClass = "CSS_Messages" };
      foreach (var message in m_messages)
      {
        panel.Controls.Add(new Literal { Text = "<div class=\"" + message.Key + "\">" + HttpUtility.HtmlEncode(message.Value) + "</div>" });
      }
      if (m_userMessagesControl == null)
      {
        Form.Controls.AddAt(0, panel);
      }
    }
  }
}
