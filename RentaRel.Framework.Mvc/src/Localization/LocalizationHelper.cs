/*
 * Resolves the request's UI culture from a language cookie, the browser's languages and the
 * configured SupportedLanguages. It also supplies culture-specific script paths and resource JSON.
 * GetCultureInfo is the shared resolution step: the cookie culture is kept only if it is
 * supported; otherwise the first browser language or the default language is used.
 * SupportedLanguages must be set internally before any member that reads it is called, or those
 * calls throw on the null sequence.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web;
using RentaRel.Framework.Mvc.Extensions;
namespace RentaRel.Framework.Mvc.Localization
{
    public class SupportedLanguage
    {
        public string Name { get; set; }
        public string Culture { get; set; }
        public bool IsDefault { get; set; }
        public string FlagCode { get; set; }
    }

    public static class LocalizationHelper
    {
        #region Constants

        private const string LOCALIZATION_COOKIE = "rentarel.arch.web.user_language";

        #endregion

        #region Static members

        public static string[] GetLocalizationScriptBundlePaths(HttpServerUtilityBase httpServerUtility)
        {
            // Kendo culture files follow CurrentCulture and message files follow CurrentUICulture,
            // as in kendo.culture.de-DE.js. The last path falls back to Lang.js when no
            // culture-specific file exists on disk.
            return new[]
            {
                $"~/Scripts/kendo/cultures/kendo.culture.{CultureInfo.CurrentCulture}.js",
                $"~/Scripts/kendo/cultures/kendo.culture.fix.{CultureInfo.CurrentCulture}.js",
                $"~/Scripts/kendo/messages/kendo.messages.{CultureInfo.CurrentUICulture}.js",
                $"~/Scripts/kendo/messages/kendo.messages.fix.{CultureInfo.CurrentUICulture}.js",
                GetLangJsFilePath(httpServerUtility)
            };
        }

        /// <summary>
        /// Prefers the one entry flagged IsDefault and falls back to the first entry when none is
        /// flagged. More than one flagged entry, or an empty list, makes this throw.
        /// </summary>
        public static SupportedLanguage DefaultLanguage => SupportedLanguages.SingleOrDefault(l => l.IsDefault) ?? SupportedLanguages.First();

        public static IEnumerable<SupportedLanguage> SupportedLanguages { get; internal set; }

        public static void SetupCultureInfo(this HttpRequestBase request)
        {
            var cultureInfo = GetCultureInfo(request);
            // Only the UI culture is set here; CurrentCulture, which picks the Kendo culture
            // script, is left unchanged.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(cultureInfo.Name);
        }

        public static string GetJavaScriptLangResources(Type resxFileType, Func<PropertyInfo, bool> predicate = null)
        {
            var inputProperties = resxFileType.GetProperties().Where(p => p.PropertyType == typeof(string));

            // Properties are read with a null target, so they must be static. Without a predicate
            // every public string property is included.
            var propertyValues = inputProperties.Where(predicate ?? (p => true))
                .ToDictionary(x => x.Name, y => y.GetValue(null))
                .ToList();

            // Values are JavaScript-string encoded: Say "hi" becomes "Say \"hi\"".
            return "{" + string.Join(",", propertyValues.Select(p => "\"" + p.Key + "\":" + "\"" + HttpUtility.JavaScriptStringEncode(p.Value.ToString()) + "\"")) + "}";
        }

        public static int GetCurrentLanguageIndex(this HttpRequestBase request)
        {
            var cultureInfo = GetCultureInfo(request);
            if (IsCultureSupported(cultureInfo))
            {
                // An index of -1 maps to 0, the same result given for unsupported cultures.
                var index = SupportedLanguages.IndexOf(cultureInfo, (supportedLanguage, cultureInfo) => supportedLanguage.Culture == cultureInfo.Name);
                return index != -1 ? index : 0;
            }
            return 0;
        }

        private static string GetLangJsFilePath(HttpServerUtilityBase httpServerUtility)
        {
            string localizedFilePath = $"~/Resources/Lang.{CultureInfo.CurrentUICulture}.js";
            if (File.Exists(httpServerUtility.MapPath(localizedFilePath)))
                return localizedFilePath;
            else
                return "~/Resources/Lang.js";
        }
        
        private static CultureInfo GetCultureInfo(HttpRequestBase request)
        {
            var c = request.Cookies[LOCALIZATION_COOKIE];

            // This value is used only when the cookie culture is unsupported. The first browser
            // language is taken as given and is not checked against SupportedLanguages.
            var defaultCultureInfo = new CultureInfo(request.UserLanguages != null ? request.UserLanguages.FirstOrDefault() ?? DefaultLanguage.Culture : DefaultLanguage.Culture);
            // With no cookie, the thread's current UI culture is tested instead: for example, a
            // thread at fr-FR with fr-FR supported returns fr-FR.
            var cultureInfo = c == null ? CultureInfo.CurrentUICulture : new CultureInfo(c.Value);
            return !IsCultureSupported(cultureInfo) ? defaultCultureInfo : cultureInfo;
        }

        private static bool IsCultureSupported(CultureInfo culture)
        {
            // Names must match exactly, so "de" does not match a "de-DE" entry.
            return SupportedLanguages.Any(lang => lang.Culture == culture.Name);
        }

        #endregion
    }
}
