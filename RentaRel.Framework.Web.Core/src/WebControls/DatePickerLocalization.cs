/*
 * Builds the option text a client-side date picker reads, as name:value pairs holding quoted
 * strings or arrays of quoted strings. Day and month names come from the current UI culture, read
 * in the constructor. Button and navigation labels come from the Web resources, and every value is
 * HTML-encoded. Both Format overloads write into a static per-language cache once that language
 * has an entry. Options creates the entry and then reads each group property only to fill it,
 * after which every instance sharing the language gets the cached text, whatever its own names or
 * overrides return.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using Lang_Web = RentaRel.Framework.Web.Core.Resources.Lang.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    //Nazwy pól muszą się zgadzać z odpowiednikami w js.
    public class DatePickerLocalization
    {
        #region static

        private readonly string[] _fullDayNames;
        private readonly string[] _mediumDayNames;
        private readonly string[] _shortDayNames;
        /// <summary>
        /// MonthNames in .NET holds thirteen entries with an empty last one; only indexes 0 to 11
        /// are read below, and DayNames starts at Sunday.
        /// </summary>
        private readonly string[] _fullMonthNames;
        private readonly string[] _shortMonthNames;
        #endregion

        /// <summary>
        /// Static cache keyed by the two-letter UI language code. Each inner map pairs a variable
        /// name with its finished value text, such as a quoted string or a bracketed array. Every
        /// read and write goes through lock (Items), shared by all instances.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> Items = new Dictionary<string, Dictionary<string, string>>();
        
        /// <summary>
        /// Bieżący kod języka
        /// </summary>
        private string Lang { get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; } }

        #region Default options

        public Dictionary<string, string> Options
        {
            get
            {
                // The nested Format calls take this same lock again; that works because a C# lock
                // can be re-entered by the thread that holds it.
                lock (Items)
                {
                Dictionary<string, string> options;
                // A missing entry and an empty one are both rebuilt from the group properties
                // below.
                if (!Items.TryGetValue(Lang, out options) || !options.Any())
                {
                    // The empty entry must exist before the reads below, because Format stores
                    // into the cache only when the language key is already present; without it,
                    // each read would return text and save nothing.
                    Items[Lang] = new Dictionary<string, string>();
                    // The values are thrown away; each read is made only so that its Format call
                    // saves that group into Items[Lang].
                    var dummyValue = Months;
                    dummyValue = ShortMonths;
                    dummyValue = FullDays;
                    dummyValue = MediumDays;
                    dummyValue = ShortDays;
                    dummyValue = Common;
                }

                return Items[Lang];
                }
            }
        }

        /// <summary>
        /// With an English culture this gives monthNames:["January","February",...,"December"], in
        /// the array order shown.
        /// </summary>
        public string Months { get { return Format("monthNames", new[] {January, February, March, April, May, June, July, August, September, October, November, December}); } }

        public string ShortMonths { get { return Format("monthNamesShort", new[] {JanShort, FebShort, MarShort, AprShort, MayShort, JunShort, JulShort, AugShort, SepShort, OctShort, NovShort, DecShort}); } }

        /// <summary>
        /// dayNamesMin takes the culture's abbreviated day names, starting at Sunday.
        /// </summary>
        public string ShortDays { get { return Format("dayNamesMin", new[] {Su, Mo, Tu, We, Th, Fr, Sa}); } }

        /// <summary>
        /// dayNamesShort takes the three-character cuts made in the constructor, also starting at
        /// Sunday.
        /// </summary>
        public string MediumDays { get { return Format("dayNamesShort", new[] {Sun, Mon, Tue, Wed, Thu, Fri, Sat}); } }

        public string FullDays { get { return Format("dayNames", new[] {Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday}); } }

        public string Common
        {
            get
            {
                var text = new Dictionary<string, string>
                              {
                                  {"Calendar", Calendar},
                                  {"Today", Today},
                                  {"Clean", Clean}
                              };

                var switcher = new Dictionary<string, string>
                                   {
                                       {"prevText", PreviousMonth},
                                       {"nextText", NextMonth}
                                   };

                // The result has five pairs, the three text labels and then prevText and nextText,
                // with one comma between the two groups so it forms a single list.
                return GetFormattedStrings(text) + "," + GetFormattedStrings(switcher);
            }
        }

        private string GetFormattedStrings(Dictionary<string, string> strings)
        {
            // Each value is HTML-encoded before Format quotes it, so "a&b" becomes
            // Today:"a&amp;b". The pairs are joined with commas and no spaces.
            return string.Join(",", strings.Select(x => Format(x.Key, HttpUtility.HtmlEncode(x.Value))));
        }

        #endregion

        #region Translations

        /// <summary>
        /// The translation properties are virtual so a subclass can replace any label or name. Only
        /// values read before the cache holds that language reach the output.
        /// </summary>
        public virtual string PreviousMonth { get { return Lang_Web.C_PoprzedniMiesiac; } }

        public virtual string NextMonth { get { return Lang_Web.C_NastepnyMiesiac; } }

        public virtual string Calendar { get { return Lang_Web.C_Kalendarz; } }

        public virtual string Today { get { return Lang_Web.C_Dzis; } }

        public virtual string Clean { get { return Lang_Web.C_Wyczysc; } }

        public virtual string Sunday { get{return _fullDayNames[0];} }
        public virtual string Monday{get{return _fullDayNames[1];}}
        public virtual string Tuesday{get{return _fullDayNames[2];}}
        public virtual string Wednesday{get{return _fullDayNames[3];}}
        public virtual string Thursday{get{return _fullDayNames[4];}}
        public virtual string Friday{get{return _fullDayNames[5];}}
        public virtual string Saturday{get{return _fullDayNames[6];}}

        public virtual string Sun { get { return _mediumDayNames[0]; } }
        public virtual string Mon { get { return _mediumDayNames[1]; } }
        public virtual string Tue { get { return _mediumDayNames[2]; } }
        public virtual string Wed { get { return _mediumDayNames[3]; } }
        public virtual string Thu { get { return _mediumDayNames[4]; } }
        public virtual string Fri { get { return _mediumDayNames[5]; } }
        public virtual string Sat { get { return _mediumDayNames[6]; } }

        public virtual string Su { get { return _shortDayNames[0]; } }
        public virtual string Mo { get { return _shortDayNames[1]; } }
        public virtual string Tu { get { return _shortDayNames[2]; } }
        public virtual string We { get { return _shortDayNames[3]; } }
        public virtual string Th { get { return _shortDayNames[4]; } }
        public virtual string Fr { get { return _shortDayNames[5]; } }
        public virtual string Sa { get { return _shortDayNames[6]; } }

        public virtual string January { get { return _fullMonthNames[0]; } }
        public virtual string February { get { return _fullMonthNames[1]; } }
        public virtual string March { get { return _fullMonthNames[2]; } }
        public virtual string April { get { return _fullMonthNames[3]; } }
        public virtual string May { get { return _fullMonthNames[4]; } }
        public virtual string June { get { return _fullMonthNames[5]; } }
        public virtual string July { get { return _fullMonthNames[6]; } }
        public virtual string August { get { return _fullMonthNames[7]; } }
        public virtual string September { get { return _fullMonthNames[8]; } }
        public virtual string October { get { return _fullMonthNames[9]; } }
        public virtual string November { get { return _fullMonthNames[10]; } }
        public virtual string December { get { return _fullMonthNames[11]; } }

        

        public virtual string JanShort { get { return _shortMonthNames[0]; } }
        public virtual string FebShort { get { return _shortMonthNames[1]; } }
        public virtual string MarShort { get { return _shortMonthNames[2]; } }
        public virtual string AprShort { get { return _shortMonthNames[3]; } }
        public virtual string MayShort { get { return _shortMonthNames[4]; } }
        public virtual string JunShort { get { return _shortMonthNames[5]; } }
        public virtual string JulShort { get { return _shortMonthNames[6]; } }
        public virtual string AugShort { get { return _shortMonthNames[7]; } }
        public virtual string SepShort { get { return _shortMonthNames[8]; } }
        public virtual string OctShort { get { return _shortMonthNames[9]; } }
        public virtual string NovShort { get { return _shortMonthNames[10]; } }
        public virtual string DecShort { get { return _shortMonthNames[11]; } }
        #endregion
        
        /// <summary>
        /// Zbyt wolne i już nie działa. Nie używać.
        /// </summary>
        [Obsolete("Zbyt wolne i już nie działa. Nie używać.")]
        public void CopyFrom<T>(DatePickerLocalizationAbstract<T> a_from, Func<T, string> a_getValueFunc)
        {
        }

        /// <summary>
        /// Returns "name:\"value\"" and, once the language entry exists, stores the quoted value on
        /// first call; later calls return the cached text and ignore the value passed in.
        /// </summary>
        private string Format(string variableName, string value)
        {
            lock (Items)
            {
                // With no cache entry for the language, the text is built and returned without
                // being stored. This happens when a group property is read before Options has run
                // for that language.
                if (!Items.ContainsKey(Lang))
                    return variableName + ":\"" + value + "\"";
                return variableName + ":" + (!Items[Lang].TryGetValue(variableName, out var text) ? Items[Lang][variableName] = "\"" + value + "\"" : text);
            }
        }

        private string Format(string variableName, IEnumerable<string> array)
        {
            lock (Items)
            {
                // Example: {"Jan","Feb"} under monthNamesShort gives
                // monthNamesShort:["Jan","Feb"], with each element HTML-encoded first.
                if (!Items.ContainsKey(Lang))
                    return variableName + ":[\"" + string.Join("\",\"", array.Select(HttpUtility.HtmlEncode).ToArray()) + "\"]";
                // Once a value is stored for a name, that stored text is returned from then on and
                // the array passed in is not enumerated.
                return variableName + ":" + (!Items[Lang].TryGetValue(variableName, out var text)
                    ? Items[Lang][variableName] = "[\"" + string.Join("\",\"", array.Select(HttpUtility.HtmlEncode).ToArray()) + "\"]"
                    : text);
            }
        }

        /// <summary>
        /// CurrentUICulture is read once per instance, so these arrays reflect the culture of the
        /// thread that creates the object, while Lang is read again on every call.
        /// </summary>
        public DatePickerLocalization()
        {
            _fullDayNames = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames;
            // Keeps the first three characters of each full day name, so "Wednesday" becomes
            // "Wed"; names of three characters or fewer stay whole.
            _mediumDayNames = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames
                .Select(dn => (dn.Length > 3) ? dn.Substring(0, 3) : dn)
                .ToArray();
            _shortDayNames = CultureInfo.CurrentUICulture.DateTimeFormat.AbbreviatedDayNames;
            _fullMonthNames = CultureInfo.CurrentUICulture.DateTimeFormat.MonthNames;
            _shortMonthNames = CultureInfo.CurrentUICulture.DateTimeFormat.AbbreviatedMonthNames;
        }
    }
}
