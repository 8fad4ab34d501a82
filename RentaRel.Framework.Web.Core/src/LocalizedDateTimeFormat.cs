/*
 * Builds date and time format strings and input-mask strings from the current UI culture, with
 * adjustments for Ukrainian and Polish. Every property reads CurrentUICulture on each access, so
 * results follow whatever culture the calling thread has at that moment. LongDateTimeFormat is
 * composed from ShortDateFormat and ShortTimeFormat, so it also carries the Ukrainian suffix.
 */
namespace RentaRel.Framework.Web.Core
{
    using System;
    using System.Globalization;

    public static class LocalizedDateTimeFormat
    {
        private static CultureInfo CurrentCI
        {
            get { return System.Globalization.CultureInfo.CurrentUICulture; }
        }

        /// <summary>
        /// Returned only when the UI language is Ukrainian; every other language gets an empty
        /// string, leaving the short date pattern unchanged.
        /// </summary>
        private static string PostFix
        {
            get
            {
                if (LocalizedDateTimeFormat.CurrentCI.TwoLetterISOLanguageName == "uk")
                {
                    return "p.";
                }

                return string.Empty;
            }
        }

        public static string ShortDateFormat
        {
            get { return LocalizedDateTimeFormat.CurrentCI.DateTimeFormat.ShortDatePattern + LocalizedDateTimeFormat.PostFix; }
        }

        /// <summary>
        /// Returns the culture's long time pattern, so seconds appear wherever that pattern
        /// includes them.
        /// </summary>
        public static string ShortTimeFormat
        {
            get { return LocalizedDateTimeFormat.CurrentCI.DateTimeFormat.LongTimePattern; }
        }

        public static string LongDateTimeFormat
        {
            get { return LocalizedDateTimeFormat.ShortDateFormat + " " + LocalizedDateTimeFormat.ShortTimeFormat; }
        }

        [Obsolete]
        public static string ShortDateMask
        {
            get { return LocalizedDateTimeFormat.CurrentCI.DateTimeFormat.ShortDatePattern.Replace("y", "9").Replace("MM", "19").Replace("dd", "39"); }
        }

        /// <summary>
        /// Replaces each y with 9, then MM with 19, then dd with 39: "dd.MM.yyyy" becomes
        /// "39.19.9999". Single M or d letters are left as they are.
        /// </summary>
        public static string GetShowDateMask(string baseFormat)
        {
            return baseFormat.Replace("y", "9").Replace("MM", "19").Replace("dd", "39");
        }

        [Obsolete]
        public static string VfwPattern
        {
            get
            {
                var shortTimePattern = LocalizedDateTimeFormat.CurrentCI.DateTimeFormat.ShortDatePattern;
                switch (LocalizedDateTimeFormat.CurrentCI.TwoLetterISOLanguageName)
                {
                    case "pl":
                        return shortTimePattern.Replace("y", "R").ToUpper();
                    case "uk":
                        return shortTimePattern.Replace("y", "P").Replace("d", "Д").ToUpper();
                    default:
                        return "YYYY-MM-DD";
                }
            }
        }

        /// <summary>
        /// The current culture picks the branch, not baseFormat: any language other than pl or uk
        /// returns "YYYY-MM-DD" and ignores baseFormat. For pl, "dd.MM.yyyy" becomes "dd.MM.RRRR",
        /// then "DD.MM.RRRR" after ToUpper.
        /// </summary>
        public static string GetVfwPattern(string baseFormat)
        {
            switch (LocalizedDateTimeFormat.CurrentCI.TwoLetterISOLanguageName)
            {
                case "pl":
                    return baseFormat.Replace("y", "R").ToUpper();
                case "uk":
                    return baseFormat.Replace("y", "P").Replace("d", "Д").ToUpper();
                default:
                    return "YYYY-MM-DD";
            }
        }

        /// <summary>
        /// Shortens a four-digit year to two digits and lowercases the whole pattern, so
        /// "dd.MM.yyyy" becomes "dd.mm.yy".
        /// </summary>
        public static string ConvertDateFormat(string dateFormat)
        {
            return dateFormat.Replace("yyyy", "yy").ToLower();
        }
    }
}
