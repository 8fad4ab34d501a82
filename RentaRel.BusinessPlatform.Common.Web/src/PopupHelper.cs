using System;
using System.Collections.Generic;
using System.Text;
using RentaRel.BusinessPlatform.Common.Formula;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using System.Web;

using RentaRel.BusinessPlatform.Common.DynamicValues;

namespace RentaRel.BusinessPlatform.Common.Web
{
    /// <summary>
    /// Klasa pomocnicza, implementująca wspólne metody pracy okien popup
    ///  </summary>
    public static class PopupHelper
    {
        /// <summary>
        /// Script templates keyed by refresh kind. The placeholders are: {0} the container or
        /// unique id, {1} the list-not-found message, {2} the update-panel message, {3} the client
        /// id, and {4} the unique id or refresh context. Literal braces must be doubled because
        /// every template goes through string.Format. The variable w must point at the window to
        /// refresh.
        /// </summary>
        static readonly Dictionary<ObjectsToRefresh, String> JsFunctions = new Dictionary<ObjectsToRefresh, String>
        {
            { ObjectsToRefresh.None, String.Empty },
            { ObjectsToRefresh.AsynchronousContainer,
                "var lid = w.$('#{3}').parent().data('list-id');" +
                "if(!lid)for(g of $(\"[data-role='archgrid']\"))" +
                "if($('#' + g.id).data('kendoArchGrid').options.controlId === '{3}')" +
                "lid = g.id;" +
                "var list=$('#' + lid).data('kendoArchGrid');" +
                "list?list.refresh():Web.AddWarning('{1}');" 
            },
            { ObjectsToRefresh.UpdatePanel,
                "w.triggers=(w.triggers||{{}});" +
                "var up=w.$('#{3}').parents('[updatepanel]:first');" +
                "up.length&&(w.triggers[up[0].id]=['{3}']);" +
                "w.__doPostBack('{4}', 'RO', {{ k: 'NUP' }});"
            },
            {
                ObjectsToRefresh.WholePage, 
                "var el=w.$('#{3}').attr('wp','1');" +
                "el.length?w.__doPostBack('{0}'):w.location.reload();"
            },
            {
                ObjectsToRefresh.AutoComplete, 
                "w.__doPostBack('{4}', 'RO', {{ k: 'CAC' }});"
            },
            {
                ObjectsToRefresh.Object,
                "w.__doPostBack('{4}', 'RO', {{ k: 'AP' }});"
            },
            {
                ObjectsToRefresh.Form,
                "w.__doPostBack('{4}', 'RO', {{ k: 'F' }});"
            }
        };

        #region Metody

        /// <summary>
        /// Generowanie obiektu w formacie JSON zawierającego dane umożliwiające działanie procedury białe okno na stronie, z której wywołano okno popup
        /// </summary>
        /// <param name="popupArgs">Parametry okna popup</param>
        /// <param name="clientButtonId"></param>
        /// <param name="setEventTarget"></param>
        /// <returns>Obiekt zawierającego dane umożliwiające działanie procedury białe okno w formacie JSON</returns>
        public static String GetPopupWindowArguments(IPopupArgs popupArgs, String clientButtonId, Boolean setEventTarget)
        {
            String refreshFunction = GetRefreshFunction(popupArgs, clientButtonId, setEventTarget, true);
            // A random suffix gives each popup a distinct id. Collisions are possible but
            // unlikely.
            return String.Format("{{pWindow: window, id: 'w{0}', rf: {1}}}", new Random().Next(), refreshFunction);
        }

        /// <summary>
        /// Generuje kod nowego Dialog.ShowIFrame używany w wielu miejscach
        /// </summary>
        /// <param name="a_popupArgs">Parametry okna popup</param>
        /// <param name="a_url">Adres URL na którym znajduje się okno</param>
        /// <param name="a_parentWindowObject">Nazwa obiektu window w sesji przeglądarki</param>
        /// <param name="a_encode">Czy enkodować do html (używane w onclickach)</param>
        /// <param name="a_formulaValueContext">Kontekst formy</param>
        /// <returns>Kod skryptu odpowiedzialnego za otwieranie formy popup</returns>
        public static String GetShowIframeScript(IPopupArgs a_popupArgs, String a_url, String a_parentWindowObject, IDynamicValueContext a_formulaValueContext, Boolean a_encode)
        {
            var script = new StringBuilder();
            var options = new List<string>();
            // Each option is formatted separately and then joined with commas into a JavaScript
            // object literal.
            Action<string, object> fn = (a_input, a_params) => options.Add(string.Format(a_input, a_params));

            fn("url: '{0}'", HttpUtility.JavaScriptStringEncode(a_url));
            fn("width: {0}", PopupArgs.GetPopupWidth(a_popupArgs.WindowWidth));
            fn("height: {0}", PopupArgs.GetPopupHeight(a_popupArgs.WindowHeight));
            fn("modal: {0}", "true");
            fn("resizable: {0}", "false");
            fn("draggable: {0}", "false");
            fn("showHeader: {0}", "false");
            fn("title: '{0}'", HttpUtility.JavaScriptStringEncode(DynamicValue.GetValueOrDefault(a_popupArgs.Title, a_formulaValueContext, string.Empty)));
            if (!string.IsNullOrEmpty(a_parentWindowObject))
                fn("pW: {0}", a_parentWindowObject);

            if (!string.IsNullOrEmpty(a_popupArgs.OpenFunction))
                fn("open: function(){{ {0} }}", a_popupArgs.OpenFunction);

            fn("close: function(){{ {0} }}", (!string.IsNullOrEmpty(a_popupArgs.CloseFunction) ? (a_popupArgs.CloseFunction + ";") : string.Empty));

            // Unencoded output is meant for script blocks. Encoded output is HTML-escaped for use
            // inside attribute handlers such as onclick. Only the argument object is escaped; the
            // Dialog.ShowIFrame( wrapper is left as plain text.
            if (!a_encode)
            {
                return script.AppendFormat("Dialog.ShowIFrame({{ {0}, autoOpen: true }});", string.Join(", ", options.ToArray())).ToString();
            }

            script.AppendFormat("{{ {0}, autoOpen: true }}", string.Join(", ", options.ToArray()));
            return "Dialog.ShowIFrame(" + HttpUtility.HtmlEncode(script) + ")";
        }        

        /// <summary>
        /// Funkcja formatuje przekazany identyfikator strony tak, aby używany był w bezpieczny sposób na stronach. 
        /// Przede wszystkim dotyczy to sytuacji, w której identyfikator strony zawiera znak $, który nieprzetworzony 
        /// może działać w niezdefiniowany sposób.
        /// </summary>
        /// <param name="senderId">Nieprzetworzony identyfikator strony.</param>
        /// <returns>Przekazany identyfikator strony, w którym została zamieniony znak $ na znak _.</returns>
        public static String GetClientId(String senderId)
        {
            if (String.IsNullOrEmpty(senderId))
                return senderId;
            
            // For example, "ctl00$Main$btn" becomes "ctl00_Main_btn". Strings that contain neither
            // character are returned unchanged.
            if (!senderId.Contains("$") && !senderId.Contains(":"))
                return senderId;

            return senderId.Replace('$', '_').Replace(':', '_');
        }

        public static String GetUniqueId(String senderId)
        {
            if (String.IsNullOrEmpty(senderId))
            {
                return String.Empty;
            }

            if (!senderId.Contains("$") && !senderId.Contains(":"))
            {
                // This reverses GetClientId. Each "_" or "__" becomes ":" (keeping the second
                // underscore), and a leading ":" is put back as "_". For example, "a_b" becomes
                // "a:b". An id that already contains $ or : is returned as it is.
                var unprocessed = System.Text.RegularExpressions.Regex.Replace(senderId, "_(_)?", ":$1");

                return System.Text.RegularExpressions.Regex.Replace(unprocessed, "^:", "_");
            }

            return senderId;
        }

        public static string GetRefreshFunction(ObjectsToRefresh objectsToRefresh, string senderId, string customAsynchronousContainerBusinessName = null)
        {
            var uniqueId = GetUniqueId(senderId);

            var result = string.Format(JsFunctions[objectsToRefresh],
                customAsynchronousContainerBusinessName ?? uniqueId,
                CommonWeb.ListaNieZostalaOdnaleziona,
                CommonWeb.UpdatePanelNieZostalOdnaleziony,
                GetClientId(senderId),
                uniqueId);

            // Falls back to the current window when the surrounding script has not defined w.
            return "(typeof w==='undefined')&&(w=window);" + result;
        }

        private static string GetRefreshFunction(IPopupArgs popupArgs, string senderId, bool setEventTarget = true, bool isPopup = false)
        {
            var uniqueId = GetUniqueId(senderId);

            // An explicit container name takes precedence. Otherwise the sender is used only when
            // setEventTarget is true.
            String param = string.IsNullOrWhiteSpace(popupArgs.NameOfContainerToRefresh) ? (setEventTarget ? uniqueId : string.Empty) : popupArgs.NameOfContainerToRefresh;
            // The "|popup" suffix marks postbacks that come from a popup; it only reaches
            // templates that use {4}.
            var refreshContext = isPopup ? uniqueId + "|popup" : uniqueId;
            // Without a sender, the None template is used, giving an empty function body.
            var format = JsFunctions[string.IsNullOrEmpty(senderId) ? ObjectsToRefresh.None : popupArgs.ObjectToRefresh];

            return "function(){w=window; " + string.Format(format,
                param,
                CommonWeb.ListaNieZostalaOdnaleziona,
                CommonWeb.UpdatePanelNieZostalOdnaleziony,
                GetClientId(senderId),
                refreshContext) + "}";
        }

        /// <summary>
        /// Metoda zwraca klucz typu odświeżania używany przez JS, odpowiedzialny za odświeżanie danych w okienkach popup
        /// </summary>
        /// <param name="reloadKinds">Typ odświeżania</param>
        /// <returns>Klucz w formie ciągu znaków, odpowiedzialny za wykonanie odpowiedniego zachowania JS przez wyliczenie katalogu wywołań JS</returns>
        public static string GetRefreshTypeKey(Common.ActionFramework.ReloadKinds reloadKinds)
        {
            switch (ReloadKindMappings(reloadKinds))
            {
                case ObjectsToRefresh.AutoComplete:
                    return "CAC";
                case ObjectsToRefresh.UpdatePanel:
                    return "NUP";
                case ObjectsToRefresh.Object:
                    return "AP";
                case ObjectsToRefresh.WholePage:
                    return "WP";
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Metoda mapuje wyliczenie ActionFramework.ReloadKinds na Navigation.Interfaces.ObjectsToRefresh
        /// </summary>
        /// <param name="reloadKind">Wyliczenie typu odśwież ze stanowisk</param>
        /// <returns>Wyliczenie typu odśwież obiekty z pola wyboru</returns>
        public static ObjectsToRefresh ReloadKindMappings(Common.ActionFramework.ReloadKinds reloadKind)
        {
            switch (reloadKind)
            {
                case Common.ActionFramework.ReloadKinds.Object:
                    return ObjectsToRefresh.Object;
                case Common.ActionFramework.ReloadKinds.NoRefresh:
                    // NoRefresh maps to UpdatePanel, and UpdatePanel maps back to NoRefresh, so
                    // the two conversions round-trip for these values.
                    return ObjectsToRefresh.UpdatePanel;
                case Common.ActionFramework.ReloadKinds.RefreshAutoComplete:
                    return ObjectsToRefresh.AutoComplete;
                case Common.ActionFramework.ReloadKinds.WholeWindow:
                    return ObjectsToRefresh.WholePage;
                default:
                    return ObjectsToRefresh.None;
            }
        }

        /// <summary>
        /// Metoda mapuje wyliczenie Navigation.Interfaces.ObjectsToRefresh na ActionFramework.ReloadKinds
        /// </summary>
        /// <param name="objectsToRefresh">Wyliczenie typu odśwież obiekty z pola wyboru</param>
        /// <returns>Wyliczenie typu odśwież ze stanowisk</returns>
        public static Common.ActionFramework.ReloadKinds ReloadKindMappings(ObjectsToRefresh objectsToRefresh)
        {
            switch (objectsToRefresh)
            {
                case ObjectsToRefresh.Object:
                    return Common.ActionFramework.ReloadKinds.Object;
                case ObjectsToRefresh.UpdatePanel:
                    return Common.ActionFramework.ReloadKinds.NoRefresh;
                case ObjectsToRefresh.AutoComplete:
                    return Common.ActionFramework.ReloadKinds.RefreshAutoComplete;
                case ObjectsToRefresh.WholePage:
                    return Common.ActionFramework.ReloadKinds.WholeWindow;
                // Any unmapped kind, including None, becomes NoRefresh. As a result, None does not
                // round-trip: it comes back as UpdatePanel.
                default:
                    return Common.ActionFramework.ReloadKinds.NoRefresh;
            }
        }
        #endregion
    }
}
