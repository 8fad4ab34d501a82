/*
 * Builds navigation for web forms in three ways: a server-side redirect or transfer to an
 * encrypted element link, JavaScript pop-ups (an iframe, a modal dialog or an animated in-page
 * panel), and a script that opens the link in a new browser tab. Every link comes from
 * NavigationManager.GenerateElementLink, given the navigation data and a PopupKind. The pop-up
 * methods store that kind in m_popupKind first, so the links built later by
 * GenerateElementPopupScript and OpenBrowserTab depend on the order of calls on the same instance.
 * Scripts go to the page taken from HttpContext.Current.CurrentHandler through JsArgumentsHelper,
 * either as plain script or on DOM ready. The panel script looks for a FormPanel next to the
 * button's parent and appends an iframe sized to its loaded document. While the iframe is open, it
 * hides the sibling ActionPanel that has the hp attribute.
 */
using System;
using System.Text;
using System.Web;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework.Mvc.Security;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.BusinessPlatform.Core;

namespace RentaRel.BusinessPlatform.Web.Navigation.Utils
{
   /// <summary>
   /// One navigator builds redirects, pop-up scripts and new-tab scripts; m_popupKind holds the
   /// kind chosen by the last pop-up call.
   /// </summary>
   [ApplicationServiceExport]
   [PlatformServiceMetadata(PlatformElementType.Web, typeof(IRedirector<>))]
   [PlatformServiceMetadata(PlatformElementType.Web, typeof(IPopupBuilder<>))]
   [PlatformServiceMetadata(PlatformElementType.Web, typeof(ITabBuilder<>))]
   public class WebNavigator<T> : IRedirector<T>, IPopupBuilder<T>, ITabBuilder<T> where T : EventArgNavigation
   {
      #region Fields

      /// <summary>
      /// Written by PopupInPanel, PopupElement and RegisterJsMethodAndReturnName. A direct call to
      /// the public GenerateElementPopupScript sets nothing and uses whatever value an earlier call
      /// left here.
      /// </summary>
      private PopupKind m_popupKind;

      #endregion Fields

      #region Properties

      private static System.Web.UI.Page Page
      {
         // The cast needs the current request's handler to be a System.Web.UI.Page; any other
         // handler makes it throw.
         get { return (System.Web.UI.Page)HttpContext.Current.CurrentHandler; }
      }

      #endregion Properties

      #region Methods

      public void Redirect(T navigationData, HttpContext context, bool transfer)
      {
         // PopupKind.None is passed whatever m_popupKind holds, so earlier pop-up calls never
         // change a redirect link.
         string link = NavigationManager.GenerateElementLink(navigationData, PopupKind.None);
         // The link is encrypted before the redirect or transfer.
         link = UrlEncryptor.EncryptUrl(link);
         Redirect(transfer, context, link);
      }

      public void PopupInPanel(T a_navigationData, HttpContext a_context, IPopupArgs a_popupArgs, string a_clientButtonId, IFormulaValueContext formulaValueContext = null)
      {
         // Panel is stored before GetScript runs, so a later OpenBrowserTab on this instance also
         // builds its link with Panel.
         m_popupKind = PopupKind.Panel;
         // Added as plain script, but the panel script wraps its own body in $(function(){...}),
         // so it still waits for the DOM.
         JsArgumentsHelper.AddSimpleJs(Page, GetScript(a_context, a_navigationData, a_popupArgs, a_clientButtonId, m_popupKind));
      }

      public void PopupElement(T a_navigationData, HttpContext a_context, IPopupArgs a_popupArgs, string a_senderId, IFormulaValueContext formulaValueContext = null)
      {
         // Any type other than Iframe becomes a modal dialog.
         m_popupKind = a_popupArgs.PopupType == PopupType.Iframe ? PopupKind.Iframe : PopupKind.ShowModalDialog;
         // No method name is passed, so the pop-up opens when the DOM is ready rather than on a
         // click.
         JsArgumentsHelper.AddDomReady(Page, GenerateElementPopupScript(a_navigationData, a_popupArgs, a_senderId, formulaValueContext));
      }

      public string RegisterJsMethodAndReturnName(T a_navigationData, IPopupArgs a_popupArgs, System.Web.UI.Control a_senderControl, IFormulaValueContext formulaValueContext = null)
      {
         m_popupKind = a_popupArgs.PopupType == PopupType.Iframe ? PopupKind.Iframe : PopupKind.ShowModalDialog;

         // The function name comes from the client id, so two controls with the same ClientID
         // overwrite each other's function.
         var methodName = a_senderControl.ClientID + "Click";
         JsArgumentsHelper.AddSimpleJs(Page, GenerateElementPopupScript(a_navigationData, a_popupArgs, a_senderControl.UniqueID, methodName, formulaValueContext));
         // Returned for an onclick attribute; the generated function returns false, which stops
         // the default postback.
         return "return " + methodName + "();";
      }

      public string GenerateElementPopupScript(T a_navigationData, IPopupArgs a_popupArgs, string a_senderId, IFormulaValueContext formulaValueContext = null)
      {
         return GenerateElementPopupScript(a_navigationData, a_popupArgs, a_senderId, null, formulaValueContext);
      }

      private string GenerateElementPopupScript(T a_navigationData, IPopupArgs a_popupArgs, string a_senderId, string a_methodName, IFormulaValueContext formulaValueContext = null)
      {
         // The last argument is true only when the script is wrapped in a named function.
         var args = PopupHelper.GetPopupWindowArguments(a_popupArgs, a_senderId, !string.IsNullOrEmpty(a_methodName));
         // Without a method name the script runs at once; with one it is wrapped in a named
         // function.
         bool open = string.IsNullOrEmpty(a_methodName);

         var sb = new StringBuilder();
         // The named function opened here is closed by the " return false; };" appended at the
         // end, so both steps must stay paired.
         sb.AppendFormat("{0}", open ? "" : ("var " + a_methodName + " = function(){"));
         // showPopup is a function so the ALH check below can receive it as a callback and call it
         // later.
         sb.Append("var showPopup = function() {");
         if (a_popupArgs.PopupType == PopupType.Iframe)
         {
            // m_popupKind is already Iframe here when the call came through PopupElement or
            // RegisterJsMethodAndReturnName.
            var popupScript = PopupHelper.GetShowIframeScript(a_popupArgs, NavigationManager.GenerateElementLink(a_navigationData, m_popupKind), args, formulaValueContext, false);
            sb.Append(popupScript);
         }
         else
         {
            // The link sits inside single quotes, so it is JavaScript-string-encoded first.
            sb.AppendFormat("window.showModalDialog('{0}'", HttpUtility.JavaScriptStringEncode(NavigationManager.GenerateElementLink(a_navigationData, m_popupKind)));
            sb.AppendFormat(",{0}", args);
            // The size comes from the arguments in pixels; for example, 800 by 600 gives
            // 'dialogWidth:800px;dialogHeight:600px;resizable:no'.
            sb.AppendFormat(",'dialogWidth:{0}px;dialogHeight:{1}px;resizable:{2}');", a_popupArgs.WindowWidth, a_popupArgs.WindowHeight, "no");
         }

         // The shown pop-up is gated by tw.ALH.Check with a logout link when the top window
         // provides ALH; otherwise it opens straight away.
         sb.AppendFormat("}};var tw = TOP(); if (tw.ALH) tw.ALH.Check('{0}', showPopup);else showPopup();", NavigationManager.GenerateElementLink(new LogoutNavigationData { Mode = LogoutMode.Normal }, PopupKind.None));
         sb.Append(open ? "" : " return false; };");

         return sb.ToString();
      }

      public void OpenBrowserTab(T a_navigationData, HttpContext a_context)
      {
         // Uses the kind left by an earlier pop-up call, or the default value if none was made on
         // this instance.
         var link = NavigationManager.GenerateElementLink(a_navigationData, m_popupKind);
         // JavaScriptStringEncode escapes quotes so the link cannot end the single-quoted literal.
         // The empty features argument leaves window features to the browser.
         var script = "window.open('" + HttpUtility.JavaScriptStringEncode(link) + "','_blank', '');";
         JsArgumentsHelper.AddSimpleJs((System.Web.UI.Page)HttpContext.Current.CurrentHandler, script);
      }

      #region Private

      /// <summary>
      /// With a_transfer false, the single-argument Response.Redirect ends the current response, so
      /// no code after the call runs in that request.
      /// </summary>
      private static void Redirect(bool a_transfer, HttpContext context, string link)
      {
         if (a_transfer)
         {
            // Transfer runs the target page in the same request and drops the current form data
            // (preserveForm false).
            context.Server.Transfer(link, false);
         }
         else
         {
            context.Response.Redirect(link);
         }
      }

      private static string GenerateElementLinkWithoutHeader(T navigationData, PopupKind popupKind)
      {
         // Decrypted so "SpMode=1" can be appended, then encrypted again; '?' or '&' is chosen by
         // whether a query already exists.
         var link = UrlEncryptor.DecryptUrl(NavigationManager.GenerateElementLink(navigationData, popupKind));

         // For example, "/Form.aspx" becomes "/Form.aspx?SpMode=1", and "/Form.aspx?id=5" becomes
         // "/Form.aspx?id=5&SpMode=1".
         var result = link + (link.IndexOf('?') == -1 ? "?" : "&") + "SpMode" + "=1";

         return UrlEncryptor.EncryptUrl(result);
      }

      private static string GetScript(HttpContext a_context, T a_navigationData, IPopupArgs a_popupArgs, string a_clientButtonId, PopupKind a_popupKind)
      {
         // Placeholders: {0} button id, {1} panel URL, {2} alert text, {3} pop-up arguments, {4}
         // extra script for IE 7. Literal braces are doubled for string.Format.
         const string speedFormat = "\r\n$(function() {{\r\n" +
                                    "   var sp = $('#{0}').parent(), list = sp.siblings('.FormPanel'), hp = function() {{ return sp.siblings('.ActionPanel').filter('[hp]'); }}, speed = 100;\r\n" +
                                    "   if(list.length) {{\r\n\r\n" +
                                    "      getDoc = function(iframe) {{ return iframe.frameSet != null ? iframe.frameSet.document : (iframe.contentDocument || iframe.contentWindow.document); }},\r\n" +
                                    "      frame = $('<iframe id=\"panel\" style=\"border:none;width:100%;height:0;overflow:hidden\" frameBorder=\"0\" scrolling=\"no\"></iframe>').one('load', function() {{\r\n" +
                                    "         var iframe = this, doc = getDoc(iframe);\r\n" +
                                    "         list.removeClass('CssVFrame_divimg').css('height', '');\r\n" +
                                    "         var height = (!$.browser.msie ? $(doc).height() : $(doc.body).height());\r\n\r\n" +
                                    "         $(iframe).show().css('overflow', 'auto').animate({{opacity: 1, height: height}}, speed, function() {{\r\n" +
                                    "            iframe.scrolling = 'yes'; {4}\r\n" +
                                    "            iframe.autoHeight = true;\r\n" +
                                    "            ResizeIFrame(iframe);\r\n" +
                                    "            hp().fadeOut(speed);\r\n" +
                                    "         }});\r\n" +
                                    "      }}).attr({{src:'{1}'}}).css('opacity', 0).appendTo(list)[0]; frame.close = function() {{\r\n" +
                                    "         this.scrolling = 'no';\r\n" +
                                    "         $(this).animate({{opacity: 0, height: 0}}, speed, function() {{ this.src = ''; $(this).remove(); hp().fadeIn(speed); }});\r\n" +
                                    "      }}; frame.dArgs={{pW: {3}}};\r\n" +
                                    "   }} else {{\r\n" +
                                    "      alert(\"{2}\");\r\n" +
                                    "   }}\r\n" +
                                    "}});";

         // Each value is encoded for its place. The URL is JavaScript-string-encoded for the
         // single-quoted src, and the alert text is HTML-encoded inside a double-quoted JS string.
         // The pop-up arguments use the button id with the same false flag as an unwrapped pop-up.
         // The extra {4} script is added only when the user agent contains "MSIE 7."; otherwise it
         // is empty.
         return
            string.Format(speedFormat,
               PopupHelper.GetClientId(a_clientButtonId),
               HttpUtility.JavaScriptStringEncode(GenerateElementLinkWithoutHeader(a_navigationData, a_popupKind)),
               HttpUtility.HtmlEncode(RentaRel.BusinessPlatform.Web.Resources.Lang.Web.NieMoznaOdnalezcListy),
               PopupHelper.GetPopupWindowArguments(a_popupArgs, a_clientButtonId, false),
               a_context.Request.UserAgent != null && a_context.Request.UserAgent.Contains("MSIE 7.") ? "$('#m_n_CC1_ActionPanel0>.CSS_NewButton', getDoc(iframe).body).css('display', 'inline');" : string.Empty);
      }

      #endregion Private

      #endregion Methods
   }
}
