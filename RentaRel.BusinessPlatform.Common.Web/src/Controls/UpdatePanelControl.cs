using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using RentaRel.BusinessPlatform.Common.ControlInterfaces;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework.Log;

#pragma warning disable 1584,1711,1572,1581,1580
namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    /// <summary>
    /// Panel asynchroniczny oparty na pośredniku
    /// </summary>
    public class UpdatePanelControl : ArchPanel, IUpdatePanel, IUpdatePanelMethod
    {
        /// <summary>
        /// Uaktualnienie zawartości panelu
        /// </summary>
        public UpdatePanelRefreshHandler Refresh { get; set; }
        /// <summary>
        /// Lista ScriptMenagerów, którzy powodują odświeżenie panelu
        /// </summary>
        public Collection<string> Triggers { get; } = new Collection<string>();
        /// <summary>
        /// Ścieżka dostępu do zawartości panelu
        /// </summary>
        public Uri Url { get; set; } = HttpContext.Current.Request.GetUrlPath();
        /// <summary>
        /// true jeżeli zawartość panelu ma być renderowana na starcie, false oznacza, że zawartość zostanie uaktualniona asynchronicznie
        /// </summary>
        public bool RenderContentOnStart { get; set; }
        /// <summary>
        /// Atrybut informujący, że na starcie ma być doliczony do panelu
        /// kontent nagłówka strony
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool AttachHeader { get; set; }
        /// <summary>
        /// Czy na starcie ma się renderować tylko sam kontent za panelem a nie cała strona
        /// </summary>
        public bool PostOnlyInnerContent { get; set; }
        /// <summary>
        /// Delegat do metody wykonywanej po asynchronicznym renderingu zawartości panelu
        /// </summary>
        public UpdatePanelRenderAjax RenderAjax { get; set; }
        /// <summary>
        /// Wykonuje delegat metod przed operacją renderowania
        /// </summary>
        public UpdatePanelPreRenderHandler PreRenderRefresh { get; set; }
        /// <summary>
        /// Zwraca true, jeżeli panel w aktualnym wywołaniu podlegał asynchronicznemu uaktualnieniu
        /// </summary>
        public bool IsUpdating { get { return ActiveUpdatePanel == ClientID; } }
        /// <summary>
        /// Zawiera kod javascript do wykonania na panelu, żeby go uaktualnić
        /// </summary>
        public string ClientRefreshMethod { get { return "$('#" + ClientID + "')[0].ClientRefresh();"; } }
        /// <summary>
        /// Odnajduje panel, któremu aktualnie jest fizycznie uaktualniana zawartość
        /// </summary>
        public static string ActiveUpdatePanel
        {
            get
            {
                // The client marks an asynchronous refresh by posting the panel's client ID in the
                // "AspControlClientID" form field; null means an ordinary request or a full
                // postback.
                return HttpContext.Current.Request.Form["AspControlClientID"];
               
            }
        }

        /// <summary>
        /// Wskazuje czy w tym wywołaniu zawartość panelu touchnie
        /// </summary>
        public bool Rendered { get; private set; }
        /// <summary>
        /// Wskazuje, czy panel był wcześniej renderowany
        /// </summary>
        public bool WasRendered { get; private set; }

        private readonly StringBuilder _hiddenFields = new StringBuilder();
        /// <summary>
        /// Wskazuje czy panel ActionPanel powinien się przeładować
        /// </summary>
        public bool RefreshActionPanel { get; set; }
        /// <summary>
        /// Wkazuje czy panel powienien odświeżyć swoją zawartość
        /// </summary>
        public bool ShouldRenderContent { get; private set; }
        /// <summary>
        /// Wskazuje, czy panel znajduje się wewnątrz innego panelu
        /// </summary>
        public bool IsNested { get; set; }
        /// <summary>
        /// Inicjalizuje nową instancję klasy
        /// </summary>
        public UpdatePanelControl()
        {
            RenderContentOnStart = true;
        }
        /// <summary>
        /// Przekierowuje asynchronicznie aktualną stronę pod adres url
        /// </summary>
        /// <param name="url">Adres przekierowania</param>
        public void Redirect(Uri url)
        {
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Response.Write("Redirect:" + url);
            HttpContext.Current.Response.Flush();
            HttpContext.Current.Response.End();
        }
        /// <summary>
        /// Zwraca wartość prawda jeżeli strona została przeładowana asynchronicznie, AJAXem
        /// </summary>
        /// <param name="page">(Opcjonalnie) Strona, która ma zostać sprawdzona</param>
        /// <returns></returns>
        public static bool IsAsync(Page page = null)
        {
            // The page argument is ignored; only the posted form field decides.
            return !string.IsNullOrEmpty(ActiveUpdatePanel);
        }
        
        /// <summary>
        /// Zwraca panel, którego zawartość w tym cyklu postbackowym jest odświeżana
        /// </summary>
        /// <param name="page">(Opcjonalnie) Strona, z której ma zostać pobrany panel</param>
        /// <returns></returns>
        public static UpdatePanelControl GetRefreshingUpdatePanel(Page page = null)
        {
            // Defaults to the current handler, so outside a Page request this cast throws.
            page = page ?? (Page)HttpContext.Current.CurrentHandler;
            var clientId = ActiveUpdatePanel;
            if (string.IsNullOrEmpty(clientId)) return null;
            return page.FlattenChildren<UpdatePanelControl>().FirstOrDefault(panel => panel.ClientID == clientId);
        }
        #region Events and virtual methods
        /// <summary>
        /// Nadpisanie na potrzeby rejestrowania <see cref="RequiresControlState"/>
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            Page.RegisterRequiresControlState(this);
            base.OnInit(e);
        }
        /// <summary>
        /// Nadpisanie na potrzeby ładowania <see cref="Control.LoadControlState"/>
        /// </summary>
        protected override void LoadControlState(object savedState)
        {
            // A missing state (first load) counts as not yet rendered.
            WasRendered = (bool)(savedState ?? false);
        }
        /// <summary>
        /// Nadpisanie na potrzeby zapisywania <see cref="Control.SaveControlState"/>
        /// </summary>
        protected override object SaveControlState()
        {
            // Persists whether the content reached the client, either now or at start, so the next
            // request knows through WasRendered.
            return IsMyPostBack(ClientID) || RenderContentOnStart;
        }
        /// <summary>
        /// Ustala, czy zawartość panelu ma zostać wyrenderowana, i rejestruje obsługę zdarzenia PreRenderComplete strony.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            // Outside an async call every panel renders; during one only the panel whose ID was
            // posted does.
            ShouldRenderContent = ActiveUpdatePanel == null || IsMyPostBack(ClientID);

            // Hidden fields are only complete once the whole page has pre-rendered, so they are
            // collected in PreRenderComplete rather than here.
            Page.PreRenderComplete += PageOnPreRenderComplete;
            base.OnPreRender(e);

            Rendered = IsMyPostBack(ClientID) || RenderContentOnStart;
        }
        /// <summary>
        /// Zwraca true, jeżeli asynchronicznie odświeżany jest panel o podanym identyfikatorze
        /// </summary>
        /// <param name="clientId">Identyfikator kliencki panelu</param>
        public static bool IsMyPostBack(string clientId)
        {
            return ActiveUpdatePanel == clientId;
        }
        /// <summary>
        /// Panel nie renderuje własnego znacznika otwierającego
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }
        /// <summary>
        /// Panel nie renderuje własnego znacznika zamykającego
        /// </summary>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }
        /// <summary>
        /// Renderuje panel wraz treścią o ile odświeżany jest on asynchronicznie. W innym wypadku oznacza ID panelu atrybutem w tagu div.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (IsMyPostBack(ClientID))
            {
                // The async response carries only this panel's output, so anything the page has
                // already written is discarded.
                HttpContext.Current.Response.Clear();
                if (AttachHeader && Parent.Page.Header != null)
                {
                    // The title is skipped so header content can be attached without duplicating
                    // the page title.
                    foreach (var ctl in Parent.Page.Header.Controls.Cast<Control>().Where(ctl => !(ctl is HtmlTitle)))
                    {
                        ctl.RenderControl(writer);
                    }
                }
                JsArgumentsHelper.CleanScriptsOfForeginControls(this);
                //http://stackoverflow.com/questions/6142029/page-getviewstatestring-is-internal-how-can-i-call-it 
                var type = Parent.Page.GetType();
                // Walks up to System.Web.UI.Page because the private "_clientState" field is
                // declared there and GetField with NonPublic does not see private fields of base
                // types.
                for (; type != typeof(Page); type = type.BaseType)
                {
                    //ta operacja jest potrzebna, aby dojśc do Page
                }
                var page = Parent.Page as BasePage;
                string viewState ;
                // Pages not derived from BasePage, or with compression off, use the raw view state
                // read by reflection; otherwise BasePage supplies its own content.
                if (page == null || page.DoNotCompressViewState) //zabezpieczenie, jeżeli strona nie powstała na BasePage
                    viewState =
                        type.GetField("_clientState", BindingFlags.NonPublic | BindingFlags.Instance)
                            .GetValue(Parent.Page)
                            .ToString();
                else viewState = page.ViewStateContent;
                // The refreshed view state and event validation are pushed into the existing
                // hidden fields so the next postback validates against the new state.
                writer.Write(
                    "<script type=\"text/javascript\">$(\"#{0}\").val(\"{1}\");$(\"#__EVENTVALIDATION\").val(\"{2}\")</script>",
                    ViewStateHelper.CorrectViewStateTag, viewState
                    , GetEventValidationFieldValue(Parent.Page.ClientScript));

                // RenderAjax returning false stops after the state update, so no content or
                // scripts are sent.
                if (RenderAjax != null && !RenderAjax()) return;
                // The hidden-field JSON was built in PageOnPreRenderComplete, so Render must run
                // after that event.
                writer.Write("<script type=\"text/javascript\">var arrVHidden = {0};</script>", _hiddenFields);
                RenderArrayDeclares(Parent.Page.ClientScript, writer);

                RefreshActionPanelIfNeeded();

                base.Render(writer);

                RenderScripts(Parent.Page.ClientScript, writer);

                try
                {
                    // Response.End ends the request here so the rest of the page is never rendered
                    // into the async response.
                    HttpContext.Current.Response.End();
                }
                catch (HttpException e)
                {
                    // A client disconnect is logged with the posted form data instead of
                    // propagated; every other HttpException is rethrown.
                    if (e.Message.Contains("The remote host closed the connection"))
                    {
                        var postData = string.Join(Environment.NewLine,
                            HttpContext.Current.Request.Form.AllKeys.Select(key => "\t\t" + key + "=" + HttpContext.Current.Request.Form[key])
                                .ToArray());
                        var separatorLine = new string('#', 132);
                        Logger.LogFatal(
                            new StringBuilder(separatorLine)
                                .AppendLine()
                                .Append("Wyjątek: ")
                                .AppendLine(e.ToString())
                                .AppendLine(new string('-', 132))
                                .Append("Informacje dodatkowe: ")
                                .AppendLine()
                                .Append("\tNazwa maszyny: ")
                                .AppendLine(Environment.MachineName)
                                .Append("\tNazwa użytkownika: ")
                                .AppendLine(Environment.UserName)
                                .Append("\tDomena: ")
                                .AppendLine(Environment.UserDomainName)
                                .Append("\tAbsolute Uri: ")
                                .AppendLine(HttpContext.Current.Request.Url.AbsoluteUri)
                                .AppendLine("\tPost data: ")
                                .AppendLine(postData)
                                .AppendLine(separatorLine).ToString());
                    }else
                    throw;
                }
            }
            else
            {
                string clss = !string.IsNullOrEmpty(CssClass)
                    ? " class=\"" + CssClass + "\""
                    : string.Empty;
                // The updatepanel attribute and the DomReady call below wire the div to the
                // client-side UpdatePanel plugin.
                writer.Write("<div id=\"" + ClientID + "\" updatepanel=\"1\" " + (IsNested ? "data-nested=\"true\"" : string.Empty) + " " + clss + ">");
                // With RenderContentOnStart false the div stays empty and is filled by the first
                // asynchronous refresh.
                if (RenderContentOnStart) base.Render(writer);
                writer.Write("</div>");

                var css = new UpdataPanel2Option
                {
                    AspControlClientID = ClientID,
                    PostContentOnly = PostOnlyInnerContent,
                    Triggers = Triggers,
                    Url = Url.PathAndQuery,
                    AfterRefresh = AfterRefresh
                };
                // The option object's ToString serializes it to JSON, which becomes the plugin
                // argument.
                JsArgumentsHelper.AddDomReady(Parent.Page, string.Format("$('#{0}').UpdatePanel({1});",
                    ClientID, css));
            }
        }

        public string AfterRefresh
        {
            get; set;
        }

        private void RefreshActionPanelIfNeeded()
        {
            if (RefreshActionPanel)
            {
                // SingleOrDefault throws if more than one ActionDataPanel is marked as main.
                var actionPanel = Page.Form.FlattenChildren<ActionDataPanel>().SingleOrDefault(panel => panel.IsMain);
                if (actionPanel != null)
                {
                    string act = actionPanel.RenderControlWithoutTagsToString();
                    JsArgumentsHelper.AddDomReady(Page,
                        "AsyncPanelUtils.RefreshActionPanel('" + HttpUtility.JavaScriptStringEncode(act) + "')");
                }
            }
        }

        private void PageOnPreRenderComplete(object sender, EventArgs eventArgs)
        {
            // Unsubscribes at once so a second raise of the event cannot append the fields twice.
            Page.PreRenderComplete -= PageOnPreRenderComplete;
            // Reads the private hidden-field registry of ClientScriptManager by reflection;
            // entries with a null key or value are skipped.
            var registeredHiddenField = (IDictionary)Parent.Page.ClientScript.GetType()
                .GetField("_registeredHiddenFields", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(Parent.Page.ClientScript);
            var array = new List<HiddenField>();
            if (registeredHiddenField != null)
                foreach (DictionaryEntry de in registeredHiddenField)
                {
                    if (de.Key == null || de.Value == null) continue;
                    var hiddenField = new HiddenField();
                    hiddenField.Key = de.Key.ToString();
                    hiddenField.Value = de.Value.ToString();
                    array.Add(hiddenField);

                }
            _hiddenFields.Append(array.ToJson(true));
        }
        #endregion
        #region inner class
        private class HiddenField
        {
            [Newtonsoft.Json.JsonProperty("key")]
            public string Key { get; set; }
            [Newtonsoft.Json.JsonProperty("value")]
            public string Value { get; set; }
        }
        #endregion
        #region static method
        private static MethodInfo GetCsmMethodInfo(string methodName)
        {
            return typeof(ClientScriptManager).GetMethod(methodName,
                                                         BindingFlags.NonPublic | BindingFlags.Instance);

        }

        /// <summary>
        /// These delegates bind private ClientScriptManager methods once per AppDomain; if a method
        /// name is not found, type initialization fails.
        /// </summary>
        private static readonly InvokerVoidHtmltextWriter RenderArrayDeclares = (InvokerVoidHtmltextWriter)Delegate.CreateDelegate(typeof(InvokerVoidHtmltextWriter), null, GetCsmMethodInfo("RenderArrayDeclares"));
        private static readonly InvokerVoidHtmltextWriter RenderClientScriptBlocks = (InvokerVoidHtmltextWriter)Delegate.CreateDelegate(typeof(InvokerVoidHtmltextWriter), null, GetCsmMethodInfo("RenderClientScriptBlocks"));
        private static readonly InvokerVoidHtmltextWriter RenderClientStartupScripts = (InvokerVoidHtmltextWriter)Delegate.CreateDelegate(typeof(InvokerVoidHtmltextWriter), null, GetCsmMethodInfo("RenderClientStartupScripts"));

        private static readonly InvokerClientScript GetEventValidationFieldValue = (InvokerClientScript)Delegate.CreateDelegate(typeof(InvokerClientScript), null, GetCsmMethodInfo("GetEventValidationFieldValue"));

        

        /// <summary>
        /// Renders all client scripts using the browser writer
        /// </summary>
        /// <param name="clientScriptManager">The client script manager instance</param>
        /// <param name="writer">The html text writer instance</param>
        public static void RenderScripts(ClientScriptManager clientScriptManager, HtmlTextWriter writer)
        {
            // Script blocks are rendered before startup scripts, matching a normal page render.
            RenderClientScriptBlocks(clientScriptManager, writer);
            RenderClientStartupScripts(clientScriptManager, writer);
        }
        #region Nested type: InvokerClientScript
        private delegate string InvokerClientScript(ClientScriptManager csm);
        #endregion
        #region Nested type: InvokerVoidHtmltextWriter
        private delegate void InvokerVoidHtmltextWriter(ClientScriptManager csm, HtmlTextWriter writer);
        #endregion
        #endregion
    }

    public class UpdataPanel2Option : ClientConfig
    {
        [Newtonsoft.Json.JsonProperty("triggers")]
        public Collection<string> Triggers { get; set; }
        [Newtonsoft.Json.JsonProperty("url")]
        public string Url { get; set; }
        [Newtonsoft.Json.JsonProperty("contentOnly")]
        public bool PostContentOnly { get; set; }

        [Newtonsoft.Json.JsonProperty("afterRefresh")]
        public string AfterRefresh
        {
            get; set;
        }
    }

    public class ClientConfig
    {
        public string AspControlClientID { get; set; }

        public ClientConfig()
        {

        }

        public ClientConfig(string clientId):this()
        {
            AspControlClientID = clientId;
        }

        public override string ToString()
        {
            // Serializes the whole object, so every public property of a subclass ends up in the
            // client option JSON.
            return this.ToJson(true);
        }
    }
}
