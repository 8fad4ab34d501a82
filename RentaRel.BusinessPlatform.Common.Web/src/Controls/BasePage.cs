/*
 * Base ASP.NET page that stores view state compressed in its own hidden field, gathers client
 * screen information, and collects user messages into a UserMessagesControl found on the master
 * page. One app setting, read through ViewStateHelper, turns compression on or off. When it is on,
 * saving serializes with LosFormatter, compresses the bytes and writes them to a hidden field, and
 * loading reverses those steps from the same field. Initialization, pre-render and render each add
 * client script through JsArgumentsHelper. The Add and Show message methods all funnel into the
 * virtual Add*Message methods, so one override changes every entry point.
 */
using System;
using StringSerialization = RentaRel.Framework.Web.Core.StringSerialization;
using System.IO;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework.UserMessages;
using RentaRel.Framework.UserMessages.Common;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    public class BasePage : Page, IMessageManager
    {
        public bool GetClientInfo { get; set; } = true;

        /// <summary>
        /// Read from configuration on first access and kept for this page instance, so loading and
        /// saving within one request agree.
        /// </summary>
        private bool? _doNotCompressViewState;
        internal bool DoNotCompressViewState {
          get
          {
            if (!_doNotCompressViewState.HasValue)
              _doNotCompressViewState = ViewStateHelper.DoNotCompressViewStateStatic;

            return _doNotCompressViewState.Value;
          }
        }

        /// <summary>
        /// Raw posted value of the view state field, set while loading page state; stays null until
        /// then or when the field was not posted.
        /// </summary>
        internal string ViewStateContent { get; private set; }

        protected override object LoadPageStateFromPersistenceMedium()
        {
            // CorrectViewStateTag names the compressed field unless compression is off, so the
            // field read here matches the one SavePageStateToPersistenceMedium writes.
            ViewStateContent = Request.Form[ViewStateHelper.CorrectViewStateTag];
            if (!DoNotCompressViewState && ViewStateContent != null)
            {
                // Reverses the save path: Base64 text becomes compressed bytes, which are
                // decompressed and turned back into Base64 because LosFormatter deserializes from
                // a string. The formatter checks the MAC with the same key modifier as on save, so
                // data saved under a different modifier does not validate.
                var data = Convert.FromBase64String(ViewStateContent);
                var decompressedData = StringSerialization.Decompress(data);

                var formatter = new LosFormatter(true, ViewStateMacKeyModifier);
                return formatter.Deserialize(Convert.ToBase64String(decompressedData));
            }
            // With compression off or no field posted, ASP.NET's standard view state handling is
            // used.
            return base.LoadPageStateFromPersistenceMedium();
        }

        protected override void SavePageStateToPersistenceMedium(object viewState)
        {
            if (!DoNotCompressViewState)
            {
                using (var writer = new StringWriter())
                {
                    // LosFormatter emits Base64 text, which is decoded to raw bytes so that
                    // compression works on binary data. The result is Base64-encoded again for the
                    // hidden field.
                    var formatter = new LosFormatter(true, ViewStateMacKeyModifier);

                    formatter.Serialize(writer, viewState);
                    var data = Convert.FromBase64String(writer.ToString());
                    var compressedData = StringSerialization.Compress(data);

                    // Registered under CompressedViewStateKey, the same name the load path reads
                    // back when compression is on.
                    ClientScript.RegisterHiddenField(ViewStateHelper.CompressedViewStateKey, Convert.ToBase64String(compressedData));
                }
            }
            else
                base.SavePageStateToPersistenceMedium(viewState);
        }

        /// <summary>
        /// Key modifier mixed into the view state MAC: the page type's full name plus
        /// ViewStateUserKey. State saved by one page type or under one user key does not validate
        /// for another.
        /// </summary>
        private string ViewStateMacKeyModifier
        {
            get { return GetType().FullName + ViewStateUserKey; }
        }

        private UserMessagesControl _userMessagesControl;
        public UserMessagesControl UserMessagesControl {
            // Looks up the control with ID UserMessages on the master page. With no master or no
            // such control the result is null, and the lookup runs again on the next access. Every
            // Add*Message method dereferences this property, so pages that use them need that
            // control.
            get { return _userMessagesControl ?? (_userMessagesControl = (UserMessagesControl)Master?.FindControl("UserMessages")); }
        }

        private ClientProperties _defaultClientInfo;
        public ClientProperties ClientInfo
        {
            get
            {
                // Client info stored in session under CLIENT_INFO takes precedence; otherwise a
                // default (height 600, width 900) is created once per page instance and reused.
                if (Session["CLIENT_INFO"] != null)
                    return (ClientProperties) Session["CLIENT_INFO"];
                else
                    return _defaultClientInfo ?? (_defaultClientInfo = DeafaultClientInfo);
            }
        }

        /// <summary>
        /// Builds a new object on each read, and ClientInfo caches the first one. Overriding this
        /// changes the fallback dimensions.
        /// </summary>
        public virtual ClientProperties DeafaultClientInfo
        {
            get { return new ClientProperties {AvailableHeight = 600, AvailableWidth = 900}; }
        }
        public const string DOCUMENT_READY = "DOCUMENT_READY";
        private string _appPath;
        public string ApplicationPath {
          get
          {
            return _appPath ?? (_appPath = Request.ApplicationPath.TrimEnd('/'));
          }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // JsArgumentsHelper is set up before the two overridable registration hooks and the
            // client-info gathering run, in that order.
            JsArgumentsHelper.Initialize(this);
            RegisterMetaTag();
            RegisterWebPackFiles();
            if (GetClientInfo)
                ClientProperties.GetClientInfoInformation();
        }
        public virtual void RegisterMetaTag()
        {
        }
        public virtual void RegisterWebPackFiles()
        {
        }
        public PageStatePersister PageState
        {
            get
            {
                return PageStatePersister;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The client-info script is generated before base.OnPreRender, so it already exists
            // when the page's PreRender event handlers run.
            if (GetClientInfo)
                ClientProperties.GenerateScriptClientInfo(this);
            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // The identifier script is added before base.Render so that it appears in the rendered
            // output. Expires = 0 makes the response expire at once.
            GeneratePageUniqueID();
            if (Response != null)
            {
                Response.Expires = 0;
            }
            base.Render(writer);
        }

        protected virtual void GeneratePageUniqueID()
        {
            // Pages that are navigators supply their own PageID. For other pages the application
            // name and a slash are removed from the request path: with ApplicationPath /shop and
            // path /shop/orders/list.aspx, Trim yields shop and the id becomes /orders/list.aspx.
            var pageNavigator = this as IPageNavigator;
            string pageUniqueId = string.Empty;
            if (pageNavigator != null)
                pageUniqueId = pageNavigator.Navigator.PageID;
            else
            {
                pageUniqueId = Request.Path.Replace(Request.ApplicationPath.Trim('/') + "/", string.Empty);
                // Everything from the first double quote onward is dropped, because the id is
                // placed inside a double-quoted JavaScript string below.
                if (pageUniqueId.Contains("\"")) 
                    pageUniqueId = pageUniqueId.Remove(pageUniqueId.IndexOf("\"",StringComparison.CurrentCulture));
            }
            
            JsArgumentsHelper.AddSimpleJs(Page, "var PageUniqeID=\"" + pageUniqueId +"\";" );
        }
        #region IMessageManager Members

        /// <summary>
        /// Each level appends to the matching list on UserMessagesControl. The Exception overloads
        /// store exception.ToString(), which includes the type, the message and the stack trace.
        /// </summary>
        public virtual void AddErrorMessage(string message)
        {
            UserMessagesControl.Errors.Add(message);
        }

        public virtual void AddErrorMessage(Exception exception)
        {
            UserMessagesControl.Errors.Add(exception.ToString());
        }

        public virtual void AddWarningMessage(string message)
        {
            UserMessagesControl.Warnings.Add(message);
        }

        public virtual void AddWarningMessage(Exception exception)
        {
            UserMessagesControl.Warnings.Add(exception.ToString());
        }

        public virtual void AddShieldMessage(string message)
        {
            UserMessagesControl.Shields.Add(message);
        }

        public virtual void AddShieldMessage(Exception exception)
        {
            UserMessagesControl.Shields.Add(exception.ToString());
        }

        public virtual void AddInfoMessage(string message)
        {
            UserMessagesControl.Infos.Add(message);
        }

        public virtual void AddInfoMessage(Exception exception)
        {
            UserMessagesControl.Infos.Add(exception.ToString());
        }

        #endregion

        #region IMessageContainer Members

        /// <summary>
        /// These container methods delegate to the virtual Add*Message methods, so subclass
        /// overrides apply to them too.
        /// </summary>
        public void AddError(string text)
        {
            AddErrorMessage(text);
        }

        public void AddWarning(string text)
        {
            AddWarningMessage(text);
        }

        public void AddShield(string text)
        {
            AddShieldMessage(text);
        }

        public void AddInfo(string text)
        {
            AddInfoMessage(text);
        }

        #endregion

        /// <summary>
        /// The Show methods only queue the message and always return OK; nothing waits for the user
        /// to respond.
        /// </summary>
        public UserMessageResult ShowError(string text)
        {
            AddErrorMessage(text);
            return UserMessageResult.OK;
        }

        public UserMessageResult ShowWarning(string text)
        {
            AddWarningMessage(text);
            return UserMessageResult.OK;
        }

        public UserMessageResult ShowShield(string text)
        {
            AddShieldMessage(text);
            return UserMessageResult.OK;
        }

        public UserMessageResult ShowInfo(string text)
        {
            AddInfoMessage(text);
            return UserMessageResult.OK;
        }

        public UserMessageResult ShowQuestion(string text)
        {
            throw new NotImplementedException();
        }
    }
}
