using System;
using System.Linq;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Formula;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework.Mvc.Security;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Web
{
    /// <summary>
    /// Klasa pomocnicza, umożliwiająca pobranie z obiektu Page konkretnych parametrów
    /// przekazanych w adresie lub inicjalizacja obiektów JS niezbędnych do pracy stron
    /// </summary>
    public static class PageHelper
    {
        #region Metody
        #region GetXFromQueryString
        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_page">Aktualna strona</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Identyfikator wersji na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static VersionId GetVersionIdFromQueryString(System.Web.UI.Page a_page, String a_queryStringKey)
        {
            // Pages implementing ICustomQueryStringPage supply their own collection; every other
            // page has its whole path and query decrypted, so the key must be present in the
            // encrypted address.
            return GetVersionIdFromQueryString((a_page is ICustomQueryStringPage) ? ((ICustomQueryStringPage)a_page).QueryString : UrlEncryptor.DecryptQueryString(a_page.Request.Url.PathAndQuery), a_queryStringKey);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Identyfikator wersji na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static VersionId GetVersionIdFromQueryString(String a_queryStringKey)
        {
            var httpContext = System.Web.HttpContext.Current;
            // This uses HttpContext.Handler, while the sibling overloads use CurrentHandler; the
            // two differ only when a request has been transferred or executed to another handler.
            System.Collections.Specialized.NameValueCollection queryString = (httpContext.Handler is ICustomQueryStringPage) ? ((ICustomQueryStringPage)httpContext.Handler).QueryString : UrlEncryptor.DecryptQueryString(httpContext.Request.Url.PathAndQuery);
            return GetVersionIdFromQueryString(queryString, a_queryStringKey);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_page">Aktualna strona</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Liczba całkowita na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static Int32 GetIntFromQueryString(System.Web.UI.Page a_page, String a_queryStringKey)
        {
            return GetIntFromQueryString((a_page is ICustomQueryStringPage) ? ((ICustomQueryStringPage)a_page).QueryString : UrlEncryptor.DecryptQueryString(a_page.Request.Url.PathAndQuery), a_queryStringKey);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Wartość logiczna na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static Boolean GetBoolFromQueryString(String a_queryStringKey)
        {
            return GetBoolFromQueryString((System.Web.HttpContext.Current.CurrentHandler is ICustomQueryStringPage) ? ((ICustomQueryStringPage)System.Web.HttpContext.Current.CurrentHandler).QueryString : UrlEncryptor.DecryptQueryString(System.Web.HttpContext.Current.Request.Url.PathAndQuery), a_queryStringKey);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_page">Aktualna strona</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Tryb otwarcia formatki na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static DisplayMode GetModeFromQueryString(System.Web.UI.Page a_page, String a_queryStringKey)
        {
            // A missing key yields null, which matches no case and reaches the default branch, so
            // this overload throws where the parameterless one falls back to NORMAL.
            string displayModeStr = ((a_page is ICustomQueryStringPage) ? ((ICustomQueryStringPage)a_page).QueryString : UrlEncryptor.DecryptQueryString(a_page.Request.Url.PathAndQuery))[a_queryStringKey];           
            // Links write the mode by its enum name (Normal, ReadOnly, Preview).
            switch (displayModeStr?.ToUpperInvariant())
            {
                // PREVIEW is treated exactly like NORMAL; only READONLY produces a read-only mode.
                case "NORMAL":
                case "PREVIEW":
                    return DisplayMode.Normal; 
                case "READONLY":
                    return DisplayMode.ReadOnly; 
                default:
                    throw new Exception(String.Format(CommonWeb.NieUdaloSieWyznaczycTrybuDzialaniaElementuGUINaPodstawieWartosci0, displayModeStr));
            }
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Tryb otwarcia formatki na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static DisplayMode GetModeFromQueryString(String a_queryStringKey)
        {
            // An absent key defaults to NORMAL, so a page opened without a mode parameter runs in
            // DisplayMode.Normal instead of throwing.
            String modeStr = (((System.Web.HttpContext.Current.CurrentHandler is ICustomQueryStringPage) ? ((ICustomQueryStringPage)System.Web.HttpContext.Current.CurrentHandler).QueryString : UrlEncryptor.DecryptQueryString(System.Web.HttpContext.Current.Request.Url.PathAndQuery))[a_queryStringKey] ?? "NORMAL");
            switch (modeStr.ToUpperInvariant())
            {
                case "NORMAL":
                case "PREVIEW":
                    return DisplayMode.Normal; 
                case "READONLY":
                    return DisplayMode.ReadOnly; 
                default:
                    throw new Exception(String.Format(CommonWeb.NieUdaloSieWyznaczycTrybuDzialaniaElementuGUINaPodstawieWartosci0, modeStr));
            }
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_page">Aktualna strona</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Typ otwarcia formatki na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static FormOpenType GetFormOpenTypeFromQueryString(this System.Web.UI.Page a_page, String a_queryStringKey)
        {
            // A missing key passes null to GetFormOpenType, which throws because null matches no
            // case.
            return GetFormOpenType(((a_page is ICustomQueryStringPage) ? ((ICustomQueryStringPage)a_page).QueryString : UrlEncryptor.DecryptQueryString(a_page.Request.Url.PathAndQuery))[a_queryStringKey]);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Typ otwarcia formatki na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static FormOpenType GetFormOpenTypeFromQueryString(String a_queryStringKey)
        {
            return GetFormOpenType(((System.Web.HttpContext.Current.CurrentHandler is ICustomQueryStringPage) ? ((ICustomQueryStringPage)System.Web.HttpContext.Current.CurrentHandler).QueryString : UrlEncryptor.DecryptQueryString(System.Web.HttpContext.Current.Request.Url.PathAndQuery))[a_queryStringKey]);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_page">Aktualna strona</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Wartość tekstowa na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static String GetStringFromQueryString(System.Web.UI.Page a_page, String a_queryStringKey)
        {
            // Returns null when the key is absent; no exception is thrown here.
            return ((a_page is ICustomQueryStringPage) ? ((ICustomQueryStringPage)a_page).QueryString : UrlEncryptor.DecryptQueryString(a_page.Request.Url.PathAndQuery))[a_queryStringKey];
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Wartość tekstowa na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static String GetStringFromQueryString(String a_queryStringKey)
        {
            return ((System.Web.HttpContext.Current.CurrentHandler is ICustomQueryStringPage) ? ((ICustomQueryStringPage)System.Web.HttpContext.Current.CurrentHandler).QueryString : UrlEncryptor.DecryptQueryString(System.Web.HttpContext.Current.Request.Url.PathAndQuery))[a_queryStringKey];
        }

        /// <summary>
        /// Metoda sprawdza czy w QueryString znajduje się podany klucz
        /// </summary>
        /// <param name="a_page">Strona</param>
        /// <param name="a_queryStringKey">Klucz</param>
        /// <returns>True - w QueryString znajduje się podany klucz, False - w QueryString nie znajduje się podany klucz</returns>
        public static Boolean IsQueryStringKeyPresent(this System.Web.UI.Page a_page, String a_queryStringKey)
        {
            // A key that is present but carries an empty value counts as absent, because this
            // tests the value, not the key.
            return String.IsNullOrEmpty(((a_page is ICustomQueryStringPage) ? ((ICustomQueryStringPage)a_page).QueryString : UrlEncryptor.DecryptQueryString(a_page.Request.Url.PathAndQuery))[a_queryStringKey]) == false;
        }

        /// <summary>
        /// Metoda sprawdza czy w QueryString znajduje się podany klucz
        /// </summary>
        /// <param name="a_queryStringKey">Klucz</param>
        /// <returns>True - w QueryString znajduje się podany klucz, False - w QueryString nie znajduje się podany klucz</returns>
        public static Boolean IsQueryStringKeyPresent(String a_queryStringKey)
        {
            return String.IsNullOrEmpty(((System.Web.HttpContext.Current.CurrentHandler is ICustomQueryStringPage) ? ((ICustomQueryStringPage)System.Web.HttpContext.Current.CurrentHandler).QueryString : UrlEncryptor.DecryptQueryString(System.Web.HttpContext.Current.Request.Url.PathAndQuery))[a_queryStringKey]) == false;
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_page">Aktualna strona</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Wartość Guid na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        [Obsolete]
        public static Guid GetGuidFromQueryString(System.Web.UI.Page a_page, String a_queryStringKey)
        {
           // The page argument is ignored, and the value is read from the current HttpContext
           // handler instead.
           return GetGuidFromQueryString(a_queryStringKey);
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Wartość Guid na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        public static Guid GetGuidFromQueryString(String a_queryStringKey)
        {
            // The collection is resolved before the key is checked, so a decryption failure
            // surfaces before the argument error.
            System.Collections.Specialized.NameValueCollection queryString = (System.Web.HttpContext.Current.CurrentHandler is ICustomQueryStringPage) 
                ? ((ICustomQueryStringPage)System.Web.HttpContext.Current.CurrentHandler).QueryString
                : UrlEncryptor.DecryptQueryString(System.Web.HttpContext.Current.Request.Url.PathAndQuery);

            if (String.IsNullOrEmpty(a_queryStringKey))
                throw new ArgumentNullException("a_queryStringKey", CommonWeb.BrakKlucza);

            String guidStr = queryString[a_queryStringKey];
            if (String.IsNullOrEmpty(guidStr))
                throw new Exception(String.Format(CommonWeb.PodPodanymKluczem0NieMaWartosci, a_queryStringKey));

            // The Guid constructor throws FormatException for text that is not a GUID; unlike the
            // integer and version readers, no message is wrapped around it.
            return new Guid(guidStr);
        }

        /// <summary>
        /// Add dom ready evetn handler in order
        /// </summary>
        /// <param name="page">Current page of your web application</param>
        /// <param name="key">Your key for your dom ready script fragmnet</param>
        /// <param name="script">Your client script</param>
        public static void AddDomReady(this System.Web.UI.Page page, string key, string script)
        {
            // The prefix keeps these markers apart from other Page.Items entries. Each key
            // registers its script only once per request, and later calls with the same key are
            // dropped even when their script differs.
            var newKey = "domReady_" + key;
            if (page.Items.Contains(newKey) == false)
            {
                page.Items.Add(newKey, true);
                JsArgumentsHelper.AddDomReady(page, script);
            }
        }
        #endregion
        #region GetXFromQueryString
        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryString">QueryString</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Liczba całkowita na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        internal static Int32 GetIntFromQueryString(System.Collections.Specialized.NameValueCollection a_queryString, String a_queryStringKey)
        {
            if (String.IsNullOrEmpty(a_queryStringKey))
                throw new ArgumentNullException("a_queryStringKey", CommonWeb.KluczDlaIdentyfikatoraWersjiNieZostalPodany);

            String intStr = a_queryString[a_queryStringKey];
            if (String.IsNullOrEmpty(intStr))
                throw new Exception(String.Format(CommonWeb.PodPodanymKluczem0NieMaWartosci, a_queryStringKey));

            Int32 result;
            // Int32.TryParse accepts a leading sign and surrounding whitespace. Values beyond the
            // Int32 range fail here and reach the exception below.
            if (Int32.TryParse(intStr, out result))
                return result;
            
            throw new Exception(String.Format(CommonWeb.NieUdaloSieWygenerowacLiczbyCalkowitejNaPodstawieWartosci0, intStr));
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryString">QueryString</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Wartosc logiczna na podstawie wartości zapisanej pod kluczem [a_queryStringKey]</returns>
        internal static Boolean GetBoolFromQueryString(System.Collections.Specialized.NameValueCollection a_queryString, String a_queryStringKey)
        {
            if (String.IsNullOrEmpty(a_queryStringKey))
                throw new ArgumentNullException("a_queryStringKey", CommonWeb.KluczDlaWartosciLogicznejNieZostalPodany);

            String boolStr = a_queryString[a_queryStringKey];
            if (String.IsNullOrEmpty(boolStr))
                throw new Exception(String.Format(CommonWeb.PodPodanymKluczem0NieMaWartosci, a_queryStringKey));

            Boolean result;
            // Boolean.TryParse accepts "true" and "false" in any letter case; "1" and "0" are then
            // handled as a fallback, and anything else throws.
            if (Boolean.TryParse(boolStr, out result))
                return result;

            if (boolStr == "1")
                return true;
            if (boolStr == "0")
                return false;
            
            throw new Exception(String.Format(CommonWeb.NieUdaloSieWygenerowacWartosciLogicznejNaPodstawieWartosci0, boolStr));
        }

        /// <summary>
        /// Pobranie żądanej wartości z QueryString
        /// </summary>
        /// <param name="a_queryString">QueryString</param>
        /// <param name="a_queryStringKey">Klucz, pod którym zapisana jest wartość</param>
        /// <returns>Identyfikator wersji pod kluczem [a_queryStringKey]</returns>
        internal static VersionId GetVersionIdFromQueryString(System.Collections.Specialized.NameValueCollection a_queryString, String a_queryStringKey)
        {
            if (String.IsNullOrEmpty(a_queryStringKey))
                throw new ArgumentNullException("a_queryStringKey", CommonWeb.KluczDlaIdentyfikatoraWersjiNieZostalPodany);

            String versionIdStr = a_queryString[a_queryStringKey];
            if (String.IsNullOrEmpty(versionIdStr))
                throw new Exception(String.Format(CommonWeb.PodPodanymKluczem0NieMaWartosci, a_queryStringKey));

            // Accepted forms are "guid" or "guid:suffix". With "guid:suffix", only the GUID part
            // is used to build the VersionId and the part after the colon is ignored. Three or
            // more parts are rejected.
            String[] versionIdStrs = versionIdStr.Split(new Char[] { ':' });
            VersionId result;
            
            // A single part is the whole string, so the original value is parsed directly.
            if (versionIdStrs.Length == 1)
                try
                {
                    result = new VersionId(new Guid(versionIdStr));
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(CommonWeb.BladPrzyProbieOkresleniaIdentyfikatoraPlikuNaPodstawieWartosci0, versionIdStr), ex);
                }
            else if (versionIdStrs.Length == 2)
                try
                {
                    result = new VersionId(new Guid(versionIdStrs[0]));
                }
                catch (Exception ex)
                {
                    // The message includes both parts so the faulty pair can be seen, although
                    // only the first part was parsed.
                    throw new Exception(String.Format(CommonWeb.BladPrzyProbieOkresleniaIdentyfikatoraWersjiNaPodstawieWartosci0I1, versionIdStrs[0], versionIdStrs[1]), ex);
                }
            else
                throw new Exception(String.Format(CommonWeb.IdentyfikatorPostaci0WersjiMaNiepoprawnaPostac, versionIdStr));

            return result;
        }
        #endregion

        /// <summary>
        /// Sprawdzenie czy aktualna strona obsługuje eksport do PDF (czy posiada wymagane znaczniki)
        /// </summary>
        /// <param name="a_actualPage">Aktualna strona</param>
        private static void CheckPageHeader(System.Web.UI.Page a_actualPage)
        {
            // Throws when the HEAD tag has no runat="server", because Page.Header is null without
            // it.
            if (a_actualPage.Header == null)
                throw new Exception(CommonWeb.ZnacznikHEADStronyMusiMiecAtrybutRunatServer);
        }

        /// <summary>
        /// Funkcja przekształca ciąg znaków w odpowiedni wariant typu wyliczeniowego FormOpenType
        /// </summary>
        /// <param name="a_value">Ciąg znaków do przekształcenia</param>
        /// <returns></returns>
        private static FormOpenType GetFormOpenType(String a_value)
        {
            // Matching is exact and case-sensitive; null or any other spelling throws.
            switch (a_value)
            {
                case "NavigateToElement":
                    return FormOpenType.NavigateToElement;
                case "RedirectToElement":
                    return FormOpenType.RedirectToElement;
                case "PopupElement":
                    return FormOpenType.PopupElement;
                case "SwitchElement":
                    return FormOpenType.SwitchElement;
                case "ListPanel":
                    return FormOpenType.ListPanel;
                case "OpenBrowserTab":
                    return FormOpenType.OpenBrowserTab;
                default:
                    throw new Exception(String.Format(CommonWeb.NieUdaloSieWyznaczycTrybuDzialaniaElementuGUINaPodstawieWartosci0, a_value));
            }
        }

        /// <summary>
        /// Metoda przygotowuj wyrażenie określające dodatkowe warunki filtrowania do przekazania na formatkę, 
        /// która obsługuję to za pomocą przekazania wartości w adresie URL.
        /// </summary>
        /// <param name="a_actionFilter">Wyrażenie określające filtrowanie, które nie może zostać przekazane jak za normalnego URL. 
        /// Nieprawidłowa wartość spowoduje wygenerowanie wyjątku</param>
        /// <returns>Prawidłowy ciąg który musi zostać przekazywany do formatki docelowej</returns>
        public static string PrepareActionFilterForQueryString(string a_actionFilter)
        {
            // Only a single C_STRUCTURE_ID='guid' expression is accepted, and it is URL-encoded so
            // the quotes and the equals sign survive inside a query value.
            if (IsValidActionFilterValue(a_actionFilter))
                return System.Web.HttpContext.Current.Server.UrlEncode(a_actionFilter);
            else
                throw new Exception(CommonWeb.NieprawidlowaWartoscFiltraActionFilter);
        }

        /// <summary>
        /// Metoda zwraca odczytaną wartość w odpowiednim formacie z przekazanego parametru a_actionFilterQueryString, którą można przekazać dalej 
        /// za pomocą obiektów szukających, filtrować na (zazwyczaj) formatce domyślnej.
        /// </summary>
        /// <param name="a_actionFilterQueryString">Ciąg przekazany w adresie URL, który jest odczytany jako dodatkowe warunki filtrowania na liście</param>
        /// <returns>Odczytane wyrażenie, które można przekazać do FilterManagera jako dodatkowe warunki filtrowania</returns>
        public static string ReadActionFilterFromQueryString(string a_actionFilterQueryString)
        {
            var decodedActionFilter = System.Web.HttpContext.Current.Server.UrlDecode(a_actionFilterQueryString.Replace("\\u0027", "'").Replace("\\x27", "'"));
            if (IsValidActionFilterValue(decodedActionFilter))
                return decodedActionFilter;

            throw new Exception(CommonWeb.NieprawidlowaWartoscFiltraActionFilter);
        }

        /// <summary>
        /// Metoda sprawdza poprawność wyrażenia, które określa można jako dodatkowe warunki filtrowania.
        /// </summary>
        /// <param name="a_actionFilterValue">Wyrażenie, które zostanie zweryfikowane poprawność.</param>
        /// <returns>Wartość logiczna określająca poprawność przekazanej wartości.</returns>
        private static bool IsValidActionFilterValue(string a_actionFilterValue)
        {
            // Null and empty values are invalid, so both callers throw for them.
            if (string.IsNullOrEmpty(a_actionFilterValue))
                return false;

            // Splitting on '=' means any extra equals sign yields more than two parts and the
            // expression is rejected.
            var filterParams = a_actionFilterValue.Split('=');
            if (filterParams.Length == 2)
                if (filterParams[1].Trim().StartsWith("'") && filterParams[1].Trim().EndsWith("'"))
                {
                    // Strips the surrounding quotes. For "C_STRUCTURE_ID = '6f1c…'" the left side
                    // trimmed and upper-cased must equal C_STRUCTURE_ID, and the text between the
                    // quotes must parse as a Guid.
                    var guidValue = filterParams[1].Trim().Substring(1, filterParams[1].Trim().Length - 2);
                    Guid tmpGuid;
                    if (filterParams[0].Trim().ToUpper().Equals("C_STRUCTURE_ID") && Guid.TryParse(guidValue, out tmpGuid))
                        return true;
                }
            return false;
        }

        /// <summary>
        /// Metoda zwracajaca id obiektu na który zostanie wykonany callback
        /// </summary>
        /// <param name="a_bfadAction"></param>
        /// <returns></returns>
        public static string GetEventTargetId(ButtonActionData a_bfadAction)
        {
            // Assumes the current handler is a Web Forms Page; any other handler makes page null.
            var page = System.Web.HttpContext.Current.CurrentHandler as System.Web.UI.Page;
            var eventTarget = page.Request.Params["__EVENTTARGET"];
            var control = (eventTarget == null) ? null : page.FindControl(eventTarget);
            var btn = control as ActionDataButton;
            // A button inside an ActionDataPanel is identified by its action id, not its control
            // id. Without a posted-back control, the passed action's id is used, or an empty
            // string when it is null too.
            if (btn != null && btn.BindingContainer is ActionDataPanel)
                return btn.Action.Id.ToString();
            else
                return (control == null) 
                    ? (a_bfadAction == null ? string.Empty : a_bfadAction.Id.ToString()) 
                    : control.UniqueID;
        }
        #endregion
    }
}
