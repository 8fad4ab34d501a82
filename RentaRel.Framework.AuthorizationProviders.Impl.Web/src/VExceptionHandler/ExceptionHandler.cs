/*
 * Renders an error page control that shows the current exception, logs it and offers the user a
 * way back or a survey to submit. OnInit takes the exception from application state, keeps its id
 * stable across postbacks through a hidden field, creates the store button and resolves user info.
 * CreateChildControls then builds a table whose layout follows the configured view mode.
 * OnPreRender either logs at once or, in confirmation mode, leaves logging to the store button.
 * All modes are read through ConfigReader.Instance, so the VExceptionHandler section must exist.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using VExceptionHandler.Configuration;
using VExceptionHandler.UserInfo;
using RentaRel.Framework;
using RentaRel.Framework.Log;
using RentaRel.Framework.Web.WebControls;

namespace VExceptionHandler
{

	public class ExceptionHandler : ErrorInformer
	{
		/// <summary>
		/// Set once in OnInit. It is null when no IUserInfo could be built, and then log entries
		/// carry no account id.
		/// </summary>
		protected IUserInfo _userInfo;
		protected string m_strCssTableInner;

		public string CssTableInner
		{
			get {return m_strCssTableInner;}
			set {m_strCssTableInner = value;}			
		}

		/// <summary>
		/// Created in OnInit, so its Click handler is attached before postback events are raised.
		/// It appears only in the survey rows of the details view.
		/// </summary>
		protected System.Web.UI.WebControls.Button m_btStore;

		/// <summary>
		/// Assigned in OnInit when the exception comes from application state. It is shown in the
		/// title and stored in the hdEID hidden field, so a postback reuses the same id.
		/// </summary>
		protected Guid ExceptionId
		{
			get;
			set;
		}

		/// <summary>
		/// Builds one "Name: value" line per request property for the log entry, with no newline
		/// after the last. A request without a language header gives an empty list instead of
		/// failing on null.
		/// </summary>
		protected string ClientInfo
		{
			get
			{
				StringBuilder builder = new StringBuilder();

				builder.AppendFormat("Host: {0}\n", Page.Request.UserHostAddress);
				builder.AppendFormat("Hostname: {0}\n", Page.Request.UserHostName);
				builder.AppendFormat("User languages: {0}\n", string.Join(", ", Page.Request.UserLanguages ?? new string[0]));
				builder.AppendFormat("User-Agent: {0}\n", Page.Request.UserAgent);
				builder.AppendFormat("Encoding: {0}\n", Page.Request.ContentEncoding.EncodingName);
				builder.AppendFormat("ContentLength: {0}\n", Page.Request.ContentLength);
				builder.AppendFormat("ContentType: {0}\n", Page.Request.ContentType);
				builder.AppendFormat("ApplicationPath: {0}\n", Page.Request.ApplicationPath);
				builder.AppendFormat("RequestType: {0}", Page.Request.RequestType);

				return builder.ToString();
			}
		}

		#region ErrorInformer members

		protected override void CreateChildControls()
		{
			// Without an exception the rows below would dereference null, so a placeholder
			// ArgumentException with a fixed message is reported instead.
			if (this.ExceptionToReport == null)
				this.ExceptionToReport = new ArgumentException("Brak wyjątku w aplikacji");

			// An unset Width gives a 780px table; any width that was set is passed through
			// unchanged.
			if (this.Width.IsEmpty)
				m_tabTable.Width = new Unit ("780px");
			else
				m_tabTable.Width = Width;

			m_tabTable.CssClass = CSS_Table;
			m_tabTable.HorizontalAlign = HorizontalAlign.Center;

			m_tabTable.Controls.Add(CreateTitle());								
			m_tabTable.Controls.Add(CreateErrorMessage());

			// Only DETAILS mode shows technical details and the survey. ONLY_MESSAGE and
			// SIMPLE_MESSAGE get just the back button row.
			if (Configuration.ConfigReader.Instance.ViewException.Mode == ViewExceptionElement.ViewMode.DETAILS)
				m_tabTable.Controls.Add(CreateAdditionalInfo());
			else
				m_tabTable.Controls.Add(CreateBackButton());
		}

		/// <summary>
		/// Tworzenie komponentu, w komórce którego znajduje sie przycisk Back
		/// </summary>
		private Control CreateBackButton()
		{
			TableRow tr = new TableRow();
			TableCell tc = new TableCell();

			tc.Controls.Add(m_btBack);
			m_btBack.Text = "Powrót";
			m_btBack.ToolTip = "Kliknij, aby przejść do strony logowania.";
			
			tc.Controls.Add(new LiteralControl(" "));
			tc.Controls.Add(m_btShowUserInformation);		

			m_btBack.CssClass = "CSS_Button";
			tc.HorizontalAlign = HorizontalAlign.Right;
			tc.ColumnSpan = 2;
			tr.Cells.Add(tc);

			m_tabTable.Rows.Add(tr);

			// The handler sends the user to LogOnPage, which OnInit read from the AfterException
			// element.
			m_btBack.Click += new EventHandler(m_btBack_Click);

			return tr;
		}

		/// <summary>
		/// Builds the DETAILS view: a header with a show/hide link, a hidden row with the full
		/// exception text, the back and survey buttons, and three hidden survey rows. Every row
		/// except the header is added to m_tabTable here, and CreateChildControls appends the
		/// returned header row after them. The method also registers the hidden fields and client
		/// script that the links and buttons rely on.
		/// </summary>
		private Control CreateAdditionalInfo()
		{
			TableRow trMsgDetailsInfo = new TableRow();
			TableCell tdMsgDetailsInfo = new TableCell();
			tdMsgDetailsInfo.ColumnSpan = 2;

			Table tableMsgDetailsInfo = new Table();
			if (!string.IsNullOrEmpty(CssTableInner))
				tableMsgDetailsInfo.CssClass = CssTableInner;
			tableMsgDetailsInfo.Width = new Unit ("100%");
                
			TableRow trMsgHeaderDetailsInfo = new TableRow();
			TableCell tdMsgDetailsInfoLeft = new TableCell();
			tdMsgDetailsInfoLeft.ColumnSpan = 2;
			tdMsgDetailsInfoLeft.Text = "Informacje techniczne";
			tdMsgDetailsInfoLeft.CssClass = CSS_DivInfo;
			tdMsgDetailsInfoLeft.Width = new Unit ("60%");

			trMsgHeaderDetailsInfo.Cells.Add(tdMsgDetailsInfoLeft);

			TableCell tdMsgDetailsInfoRight = new TableCell();

			tdMsgDetailsInfoRight.CssClass = CSS_DivInfo;
			tdMsgDetailsInfoRight.Width = new Unit ("40%");
			HtmlAnchor aImgSection1 = new HtmlAnchor();
			LiteralControl imgMoreInfo = new LiteralControl("Kliknij, aby ukryć / pokazać");
			imgMoreInfo.ID = "IMG_MoreInfo";
			aImgSection1.Controls.Add(imgMoreInfo);

			tdMsgDetailsInfoRight.Controls.Add(aImgSection1);

			tdMsgDetailsInfoRight.HorizontalAlign = HorizontalAlign.Right;
			trMsgHeaderDetailsInfo.Cells.Add(tdMsgDetailsInfoRight);
                
			tableMsgDetailsInfo.Rows.Add(trMsgHeaderDetailsInfo);
                
			tdMsgDetailsInfo.Controls.Add(tableMsgDetailsInfo);
			trMsgDetailsInfo.Cells.Add(tdMsgDetailsInfo);

			TableRow trMsgDetails = new TableRow();
			trMsgDetails.ID = "TR_MoreInfo";
			// Starts hidden. The showInfo script toggles the row between display none and the
			// default.
			trMsgDetails.Style.Add("display","none");
			TableCell tdMsgDetails = new TableCell();
			tdMsgDetails.ID = "TD_MoreInfo";
			tdMsgDetails.ColumnSpan = 2;
			tdMsgDetails.CssClass = CSS_Message;
			// The exception text, including its stack trace, is HTML-encoded so that any markup in
			// a message renders as plain text.
			tdMsgDetails.Text = HttpUtility.HtmlEncode(this.ExceptionToReport.ToString());
                
			trMsgDetails.Cells.Add(tdMsgDetails);
			m_tabTable.Rows.Add(trMsgDetails);
                
			aImgSection1.HRef = string.Format("javascript:showInfo('{0}');", trMsgDetails.ClientID);

			//przycisk Back
			TableRow trBack = new TableRow();
			TableCell tcBack = new TableCell();
			tcBack.Controls.Add(m_btBack);
			m_btBack.Text = "Powrót";
			m_btBack.ToolTip = "Kliknij, aby przejść do strony logowania.";
			tcBack.Controls.Add(new LiteralControl(" "));

			m_btShowUserInformation.Attributes["value"] = "Wyślij zgłoszenie";
			m_btShowUserInformation.Attributes["title"] = "Kliknij, aby wypełnić ankietę o błędzie i przesłać zgłoszenie.";
			tcBack.Controls.Add(m_btShowUserInformation);
                
			m_btBack.CssClass =
				m_btShowUserInformation.Attributes["class"] = "CSS_Button";
                
			tcBack.HorizontalAlign = HorizontalAlign.Right;
			tcBack.ColumnSpan = 2;
			trBack.Cells.Add(tcBack);
			m_tabTable.Rows.Add(trBack);
			
			m_btBack.Click += new EventHandler(m_btBack_Click);

			//user info
			TableRow trUserInfo1 = new TableRow();
			trUserInfo1.ID = "TR_UI1";
			TableCell tdUserInfo1 = new TableCell();
			tdUserInfo1.ColumnSpan = 2;
			tdUserInfo1.CssClass = CSS_Message;
			tdUserInfo1.Text = "Proszę wypełnić ankietę dotyczacą zaistniałego błędu:";
			trUserInfo1.Style.Add("display","none");
			trUserInfo1.Cells.Add(tdUserInfo1);
			m_tabTable.Rows.Add(trUserInfo1);
                
			TableRow trUserInfo2 = new TableRow();
			trUserInfo2.ID = "TR_UI2";
			TableCell tdUserInfo2 = new TableCell();
			tdUserInfo2.ColumnSpan = 2;
			tdUserInfo2.CssClass = CSS_UserInformation;
			TextBox tbUserInformation = new TextBox();
			tbUserInformation.ID = "tbUserInformation";
			tbUserInformation.TextMode = TextBoxMode.MultiLine;
			tbUserInformation.Width = new Unit("100%");
			tbUserInformation.Rows = 10;
			tbUserInformation.Text = UserInformationDefaultText;
			tdUserInfo2.Controls.Add(tbUserInformation);

			trUserInfo2.Style.Add("display","none");
			trUserInfo2.Cells.Add(tdUserInfo2);
			m_tabTable.Rows.Add(trUserInfo2);

			TableRow trUserInfo3 = new TableRow();
			trUserInfo3.ID = "TR_UI3";
			TableCell tdUserInfo3 = new TableCell();
			tdUserInfo3.ColumnSpan = 2;
			tdUserInfo3.HorizontalAlign = HorizontalAlign.Right;
			trUserInfo3.Style.Add("display","none");
			tdUserInfo3.Controls.Add(m_btStore);
			m_btStore.Text = "Zapisz zgłoszenie";
			m_btStore.ToolTip = "Kliknij, aby zapisać błąd w bazie danych";
			// Made visible here, but OnPreRender hides it again in ALWAYS save mode, because the
			// exception has already been logged.
			m_btStore.Visible = true;
			m_btStore.CssClass = "CSS_Button";
			trUserInfo3.Cells.Add(tdUserInfo3);
			m_tabTable.Rows.Add(trUserInfo3);

			m_btShowUserInformation.Attributes["OnClick"] = string.Format("javascript:showUserInformation('{0}', '{1}', '{2}');", trUserInfo1.ClientID, trUserInfo2.ClientID, trUserInfo3.ClientID);


			Type t = this.GetType();
			// hdCMP carries the serialized request details and hdEID carries the exception id that
			// OnInit reads back on postback. INFO is an empty field that sendMail fills. The
			// ClientID prefix lets OnInit find hdEID in Request.Form.
			Page.ClientScript.RegisterHiddenField ( this.ClientID + "hdCMP", CreateInfoDetails());
			Page.ClientScript.RegisterHiddenField ( this.ClientID + "hdEID", this.ExceptionId.ToString());
			Page.ClientScript.RegisterHiddenField ( "INFO", "");
			Page.ClientScript.RegisterClientScriptBlock(t, this.ClientID + "JS", GenerateJS());

			return trMsgDetailsInfo;
		}

		private Control CreateErrorMessage()
		{
			TableRow trMsg = new TableRow();
			TableCell tdMsg = new TableCell();
			tdMsg.Text = CreateInfoMessage();
			tdMsg.HorizontalAlign = HorizontalAlign.Center;
			tdMsg.ColumnSpan = 2;
			tdMsg.CssClass = CSS_Message;
			trMsg.Cells.Add(tdMsg);
			return trMsg;            
		}

		/// <summary>
		/// The title sits on the left (60%) and the exception id on the right (40%), so the user
		/// can quote the same id that is logged.
		/// </summary>
		private Control CreateTitle()
		{
			//tytuł 
			TableRow trTitle = new TableRow();
			TableCell tdTitle = new TableCell();
			tdTitle.Text = Title;
			tdTitle.CssClass = CSS_Title;
			tdTitle.Width = new Unit ("60%");
			trTitle.Cells.Add(tdTitle);

			TableCell tdTitle2 = new TableCell();
			tdTitle2.Text = string.Format("Identyfikator błędu = {0}", this.ExceptionId.ToString());
			tdTitle2.CssClass = CSS_Title;
			tdTitle2.HorizontalAlign = HorizontalAlign.Right;
			tdTitle2.Width = new Unit ("40%");
			trTitle.Cells.Add(tdTitle2);
			return trTitle;
		}
		#endregion
		
		#region Overrided methods

		/// <summary>
		/// Runs before postback events, so everything the click handlers need is prepared here:
		/// LogOnPage, the exception id, the store button and the user info.
		/// </summary>
		protected override void OnInit (EventArgs e)
		{
			base.OnInit (e);

			//dane niezbędne do wypełnienia:
			this.MailSubject = "informacja o bledzie";

			this.LogOnPage = Configuration.ConfigReader.Instance.AfterException.RedirectToPage;

			this.UserInformationDefaultText = "1. Czy jest powtarzalny:\n\n\n2. Dla jakich danych wystąpił: \n\n\n3. Co zrobić żeby go wywołać:\n\n\n";

			// Takes the LastException from application state only when no exception was set on the
			// control. On a postback, the id posted back in hdEID is reused when it parses as a
			// Guid, so the store button logs under the id the user saw. Otherwise a new Guid is
			// used.
			if (this.ExceptionToReport == null && Page.Application["LastException"] != null)
			{
				this.ExceptionToReport = Page.Application["LastException"] as Exception;
				this.ExceptionId = Page.IsPostBack && Guid.TryParse(Page.Request.Form[this.ClientID + "hdEID"], out var postedId) ? postedId : Guid.NewGuid();
			}
	       
			// View state is off because the button's text and visibility are set afresh each time
			// the controls are built.
			m_btStore = new Button();
			m_btStore.ID = "m_btStore";
			m_btStore.EnableViewState = false;
			m_btStore.Click += new EventHandler(m_btStore_Click);

			_userInfo = TryToGetUserInfo();
		}

		/// <summary>
		/// Decides when the exception is logged. In BY_CONFIRMATION mode the back button is hidden
		/// and the method returns, leaving logging to the store button. Otherwise the exception is
		/// logged on every render, and the survey and store buttons are hidden.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			if (ConfigReader.Instance.SaveException.Mode == SaveExceptionElement.SaveMode.BY_CONFIRMATION)
			{
				m_btBack.Visible = false;
				return;
			}

			try
			{
				StoreExceptionInLogger();
			}
			catch (Exception ex)
			{
				// If logging fails, both the reported exception and the logging failure are
				// written to the Windows event log. A failure there is swallowed so that the error
				// page still renders.
				try
				{
					StoreExceptionInEventLog(ex);
				}
				catch
				{
				}
			}

			m_btStore.Visible = false;
			m_btShowUserInformation.Visible = false;

			base.OnPreRender(e);
		}
		#endregion

		/// <summary>
		/// SIMPLE_MESSAGE mode replaces the real message with a fixed text asking the user to
		/// contact the administrator. Other modes show the base message HTML-encoded.
		/// </summary>
		protected override string CreateInfoMessage()
		{
			if (ConfigReader.Instance.ViewException.Mode == ViewExceptionElement.ViewMode.SIMPLE_MESSAGE)
				return "W celu uzyskania pomocy skontaktuj się z administratorem aplikacji.";

			return new StringBuilder (HttpUtility.HtmlEncode(base.CreateInfoMessage())).ToString();
		}

		/// <summary>
		/// Collects the exception and request state into tagged sections, one per line, for the
		/// hdCMP hidden field. ViewState gets a section of its own, which is why SerializeForm
		/// skips __VIEWSTATE.
		/// </summary>
		protected override string CreateInfoDetails()
		{
			HttpRequest request = HttpContext.Current.Request;
			StringBuilder txt = new StringBuilder();

			AddSection(txt, "Exception", HttpUtility.HtmlEncode(ExceptionToReport.ToString()));
			AddSection(txt, "UserAgent", request.UserAgent);
			AddSection(txt, "QueryString", request.QueryString.ToString());
			AddSection(txt, "Cookies", SerializeCookies(request.Cookies));
			AddSection(txt, "Form", SerializeForm(request.Form));
			AddSection(txt, "Session", SerializeSession(HttpContext.Current.Session));
			AddSection(txt, "ViewState", request.Form["__VIEWSTATE"]);

			return txt.ToString();
		}

		/// <summary>
		/// A null builder or name throws ArgumentNullException, while a null value gives an empty
		/// element. For example, the name Form with the value a&lt;b gives
		/// &lt;Form&gt;a&amp;lt;b&lt;/Form&gt; followed by CRLF.
		/// </summary>
		protected static void AddSection(StringBuilder a_sbTxt, string a_strName, string a_strValue)
		{
			if(a_sbTxt == null)
				throw new ArgumentNullException("a_sbTxt");
			if(a_strName == null)
				throw new ArgumentNullException("a_strName");

			a_sbTxt.AppendFormat("<{0}>{1}</{0}>\r\n", a_strName, HttpUtility.HtmlEncode(a_strValue));
		}

		/// <summary>
		/// Used in BY_CONFIRMATION mode. It logs only once the user confirms, then redirects. An
		/// exception from the logger propagates and skips the redirect.
		/// </summary>
		private void m_btStore_Click(object sender, EventArgs e)
		{
			StoreExceptionInLogger();
			Page.Response.Redirect(LogOnPage);
		}

		private void m_btBack_Click(object sender, EventArgs e)
		{
			Page.Response.Redirect(LogOnPage);
		}

		/// <summary>
		/// The account id is passed only for a known user with a positive AccountId; otherwise it
		/// is null. The exception, its id, the account id and ClientInfo all go to Logger.LogError.
		/// </summary>
		private void StoreExceptionInLogger()
		{
			int? accountId = null;

			if (_userInfo != null && _userInfo.AccountId > 0)
				accountId = _userInfo.AccountId;

		    Logger.LogError("Web", "Exception ID: {0}, Account ID: {1}, Client Info: {2}", ExceptionToReport, ExceptionId, accountId, ClientInfo);
		
		}

		/// <summary>
		/// Writes two error entries under separate sources: one for the reported exception and one
		/// for ex, the failure that stopped normal logging.
		/// </summary>
		private void StoreExceptionInEventLog(Exception ex)
		{
		    EventLog logErrors = new EventLog();
		    logErrors.Source = "VExceptionHandler error";

		    logErrors.WriteEntry(ExceptionToReport.Message + " Trace: " + ExceptionToReport.StackTrace, EventLogEntryType.Error);

		    EventLog logSaves = new EventLog();
		    logSaves.Source = "VExceptionHandler save error";
		    logSaves.WriteEntry(ex.Message + " Trace: " + ex.StackTrace, EventLogEntryType.Error);
		}

		/// <summary>
		/// showInfo toggles a row, and showUserInformation reveals the survey rows. sendMail fills
		/// the info field with the hidden details plus the encoded survey text, then disables the
		/// source fields and __VIEWSTATE so they are not submitted. It posts the form to a mailto
		/// address with an optional cc, then restores the form. On any error it shows an alert.
		/// </summary>
		private static string GenerateJS()
		{

			StringBuilder builder = new StringBuilder();
			builder.Append("<script language=javascript><!--\n");
			builder.Append("function showInfo(o){\n");
			builder.Append("\tvar b = document.getElementById(o).style.display=='';\n");
			builder.Append("\tdocument.getElementById(o).style.display=b?'none':'';\n");
			builder.Append("}\n");
			builder.Append("function showUserInformation(oTR1, oTR2, oTR3){\n");
			builder.Append("\tdocument.all.item(oTR1).style.display='';\n");
			builder.Append("\tdocument.all.item(oTR2).style.display='';\n");
			builder.Append("\tdocument.all.item(oTR3).style.display='';\n");
			builder.Append("}\n");
			builder.Append("function sendMail(oInf,oHid,sTo,sCc,sTopic,oUI){\n");
			builder.Append("\ttry {\n");
			builder.Append("\t\tvar oFrm=document.all.item(oUI).parentElement;\n");
			builder.Append("\t\twhile(oFrm.tagName.toUpperCase()!='FORM')\n");
			builder.Append("\t\t\toFrm=oFrm.parentElement;\n");
			builder.Append("\t\tdocument.all.item(oInf).value=document.all.item(oHid).value+encodeURI('<UserInfo>'+document.all.item(oUI).value+'</UserInfo>');\n");
			builder.Append("\t\tdocument.all.item(oHid).disabled=true;\n");
			builder.Append("\t\tdocument.all.item(oUI).disabled=true;\n");
			builder.Append("\t\tif (document.all.__VIEWSTATE != null)\n");
			builder.Append("\t\t   document.all.__VIEWSTATE.disabled=true;\n");
			builder.Append("\t\tif (sCc != null && sCc != '')\n");
			builder.Append("\t\t\toFrm.action='mailto:'+sTo+'?cc='+sCc+'&Subject='+sTopic;\n");
			builder.Append("\t\telse\n");
			builder.Append("\t\t\toFrm.action='mailto:'+sTo+'?Subject='+sTopic;\n");
			builder.Append("\t\toFrm.submit();\n");
			builder.Append("\t\toFrm.action='';\n");
			builder.Append("\t\tdocument.all.item(oUI).disabled=false;\n");
			builder.Append("\t\tif (document.all.__VIEWSTATE != null)\n");
			builder.Append("\t\t   document.all.__VIEWSTATE.disabled=false;\n");
			builder.Append("\t}\n");
			builder.Append("\tcatch(ex){\n");
			builder.Append("\t\toFrm.action='';\n");
			builder.Append("\t\talert('Automatyczne wysłanie e-mail ze zgłoszeniem błędu nie powiodło się. Wyślij szczegóły błędu ręcznie na adres: '+sTo);\n");
			builder.Append(" }\n");
			builder.Append("}\n");
			builder.Append("//--></script>\n");

			return builder.ToString();
		}

		/// <summary>
		/// Writes one CRLF-terminated "key = value" line per field, leaving out __VIEWSTATE. For
		/// example, a=1 and b=2 give "a = 1\r\nb = 2\r\n". A null collection gives null.
		/// </summary>
		private static string SerializeForm(NameValueCollection a_colForm)
		{
			if(a_colForm == null)
				return null;

			StringBuilder sbSer = new StringBuilder();
			foreach(string key in a_colForm.Keys)
			{
				if(key != "__VIEWSTATE")
					sbSer.AppendFormat("{0} = {1}\r\n", key, a_colForm[key]);
			}
			return sbSer.ToString();
		}

		/// <summary>
		/// Any failure, including a null session, is caught and its text is returned as the section
		/// content. Null values show as &lt;null&gt;.
		/// </summary>
		private static string SerializeSession(HttpSessionState a_session)
		{
			try
			{
				StringBuilder sbSer = new StringBuilder();
				foreach(string key in a_session.Keys)
				{
					if(a_session[key] == null)
						sbSer.AppendFormat("{0} = <null>\r\n", key);
					else
						sbSer.AppendFormat("{0} = {1}\r\n", key, a_session[key].ToString());
				}
				return sbSer.ToString();
			}
			catch(Exception ex)
			{
				return ex.ToString();
			}
		}

		/// <summary>
		/// Each cookie becomes "name (exp: date) = value" on its own line. A cookie with subkeys
		/// lists them in braces, for example "{ a = 1, b = 2 }", and blFirst places commas only
		/// between them.
		/// </summary>
		private static string SerializeCookies(HttpCookieCollection a_cookies)
		{
			StringBuilder sbSer = new StringBuilder();
			foreach(string key in a_cookies.Keys)
			{
				HttpCookie cookie = a_cookies[key];

				sbSer.AppendFormat("{0} (exp: {1}) = ", key, RentaRel.Framework.Validation.Format.FDateTime.FormatDateTime(cookie.Expires));
				if(cookie.HasKeys)
				{
					bool blFirst = true;
					sbSer.Append("{ ");
					foreach(string subkey in cookie.Values)
					{
						if(blFirst != true)
							sbSer.Append(", ");
						sbSer.AppendFormat ("{0} = {1}", subkey, cookie.Values[subkey]);
						blFirst = false;
					}
					sbSer.Append(" }\r\n");
				}
				else
				{
					sbSer.AppendFormat("{0}\r\n", cookie.Value);
				}
			}
			return sbSer.ToString();
		}

		/// <summary>
		/// Any failure to obtain an IUserInfo yields null, so the error page still renders without
		/// account data.
		/// </summary>
		private IUserInfo TryToGetUserInfo()
		{
			try
			{
				return ObjectBuilder.GetInstance<IUserInfo>();
			}
			catch (Exception)
			{
				// ignore
				return null;
			}
		}
	}
}
