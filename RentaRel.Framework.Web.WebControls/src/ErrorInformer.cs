using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Base of the error report controls: holds the exception to show and the table, the back
  /// button and the report button that a derived control lays out in CreateChildControls.
  /// </summary>
  public abstract class ErrorInformer : WebControl, INamingContainer
  {
    #region CSS classes
    protected const string CSS_Table = "CSS_Table";
    protected const string CSS_Title = "CSS_Title";
    protected const string CSS_Message = "CSS_Message";
    protected const string CSS_DivInfo = "CSS_DivInfo";
    protected const string CSS_UserInformation = "CSS_UserInformation";
    #endregion

    #region Fields
    /// <summary>
    /// Added to the control's children in OnInit; derived controls fill its rows.
    /// </summary>
    protected Table m_tabTable = new Table();
    protected Button m_btBack = new Button();
    protected HtmlInputButton m_btShowUserInformation = new HtmlInputButton("button");
    #endregion

    #region Properties
    public Exception ExceptionToReport { get; set; }

    /// <summary>
    /// Heading of the report.
    /// </summary>
    public string Title { get; set; } = "Wystąpił błąd aplikacji";

    /// <summary>
    /// Subject of the error report e-mail.
    /// </summary>
    public string MailSubject { get; set; }

    /// <summary>
    /// Page the user goes back to from the report.
    /// </summary>
    public string LogOnPage { get; set; }

    /// <summary>
    /// Text the user's description box starts with.
    /// </summary>
    public string UserInformationDefaultText { get; set; }
    #endregion

    #region Protected methods
    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);
      m_btBack.ID = "m_btBack";
      m_btShowUserInformation.ID = "m_btShowUserInformation";
      Controls.Add(m_tabTable);
    }

    /// <summary>
    /// The message shown to the user: the exception's own message.
    /// </summary>
    protected virtual string CreateInfoMessage()
    {
      return ExceptionToReport == null ? string.Empty : ExceptionToReport.Message;
    }

    /// <summary>
    /// The technical details sent with a report: the whole exception.
    /// </summary>
    protected virtual string CreateInfoDetails()
    {
      return ExceptionToReport == null ? string.Empty : ExceptionToReport.ToString();
    }
    #endregion
  }
}
