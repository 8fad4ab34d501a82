/*
 * Defines a generic set of date picker labels and day and month names whose value type is chosen
 * by a derived class. The names are parsed once per closed generic type from list-shaped Web
 * resource strings into static arrays. The constructor then converts each name through SetValue
 * into the abstract properties. Nothing is assigned unless SetValue yields a converter, and a
 * group is skipped when its parsed list does not have the expected count.
 */
using System;
using Lang_Web = RentaRel.Framework.Web.Core.Resources.Lang.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public abstract class DatePickerLocalizationAbstract<T>
    {
        #region static

        /// <summary>
        /// Static fields of a generic class exist separately for each T, so these are parsed once
        /// per T. The resource culture in effect at that moment is used, or the current UI culture
        /// when Web.Culture is unset.
        /// </summary>
        private static readonly string[] FullDayNames = FormatFromString(Lang_Web.C_DniNazwy);
        private static readonly string[] MediumDayNames = FormatFromString(Lang_Web.C_DniNazwySkrot);
        private static readonly string[] ShortDayNames = FormatFromString(Lang_Web.C_DniNazwyMin);
        private static readonly string[] FullMonthNames = FormatFromString(Lang_Web.C_MiesiaceNazwy);
        private static readonly string[] ShortMonthNames = FormatFromString(Lang_Web.C_MiesiaceNazwySkrot);

        /// <summary>
        /// Trims brackets from both ends, removes apostrophes and splits on comma plus space,
        /// dropping empty parts, so "['a', 'b']" gives {"a", "b"}. A comma without a following
        /// space does not split, and a null resource makes the static initialiser throw.
        /// </summary>
        private static string[] FormatFromString(string a_resource)
        {
            return a_resource.Trim(new[] { '[', ']' }).Replace("'", "").Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
        }
        #endregion

        public abstract T Calendar { get; set; }
        public abstract T Today { get; set; }
        public abstract T Clean { get; set; }

        public abstract T Sunday { get; set; }
        public abstract T Monday{get;set;}
        public abstract T Tuesday{get;set;}
        public abstract T Wednesday{get;set;}
        public abstract T Thursday{get;set;}
        public abstract T Friday{get;set;}
        public abstract T Saturday {get;set;}

        public abstract T Sun { get; set; }
        public abstract T Mon { get; set; }
        public abstract T Tue { get; set; }
        public abstract T Wed { get; set; }
        public abstract T Thu { get; set; }
        public abstract T Fri { get; set; }
        public abstract T Sat { get; set; }

        public abstract T Su { get; set; }
        public abstract T Mo { get; set; }
        public abstract T Tu { get; set; }
        public abstract T We { get; set; }
        public abstract T Th { get; set; }
        public abstract T Fr { get; set; }
        public abstract T Sa { get; set; }

        public abstract T January { get; set; }
        public abstract T February { get; set; }
        public abstract T March { get; set; }
        public abstract T April { get; set; }
        public abstract T May { get; set; }
        public abstract T June { get; set; }
        public abstract T July { get; set; }
        public abstract T August { get; set; }
        public abstract T September { get; set; }
        public abstract T October { get; set; }
        public abstract T November { get; set; }
        public abstract T December { get; set; }

        public abstract T JanShort { get; set; }
        public abstract T FebShort { get; set; }
        public abstract T MarShort { get; set; }
        public abstract T AprShort { get; set; }
        public abstract T MayShort { get; set; }
        public abstract T JunShort { get; set; }
        public abstract T JulShort { get; set; }
        public abstract T AugShort { get; set; }
        public abstract T SepShort { get; set; }
        public abstract T OctShort { get; set; }
        public abstract T NovShort { get; set; }
        public abstract T DecShort { get; set; }

        /// <summary>
        /// A derived class supplies the string-to-T conversion by overriding this getter, since the
        /// private setter can only be reached inside this class.
        /// </summary>
        protected virtual Func<string, T> SetValue { get; private set; }

        /// <summary>
        /// SetValue is read through a virtual call from the base constructor. A derived override
        /// therefore runs before the derived constructor body and must not depend on fields that
        /// body sets.
        /// </summary>
        protected DatePickerLocalizationAbstract()
        {
            if (SetValue != null)
            {
                // Each group is assigned only when the parsed list has exactly the expected count,
                // seven for days and twelve for months; with six day names, all seven day
                // properties keep their defaults.
                if (FullDayNames != null && FullDayNames.Length == 7)
                {
                    // Position decides the day: index 0 is assigned to Sunday and index 6 to
                    // Saturday.
                    Sunday = SetValue(FullDayNames[0]);
                    Monday = SetValue(FullDayNames[1]);
                    Tuesday = SetValue(FullDayNames[2]);
                    Wednesday = SetValue(FullDayNames[3]);
                    Thursday = SetValue(FullDayNames[4]);
                    Friday = SetValue(FullDayNames[5]);
                    Saturday = SetValue(FullDayNames[6]);
                }

                if (MediumDayNames != null && MediumDayNames.Length == 7)
                {
                    Sun = SetValue(MediumDayNames[0]);
                    Mon = SetValue(MediumDayNames[1]);
                    Tue = SetValue(MediumDayNames[2]);
                    Wed = SetValue(MediumDayNames[3]);
                    Thu = SetValue(MediumDayNames[4]);
                    Fri = SetValue(MediumDayNames[5]);
                    Sat = SetValue(MediumDayNames[6]);
                }

                if (ShortDayNames != null && ShortDayNames.Length == 7)
                {
                    Su = SetValue(ShortDayNames[0]);
                    Mo = SetValue(ShortDayNames[1]);
                    Tu = SetValue(ShortDayNames[2]);
                    We = SetValue(ShortDayNames[3]);
                    Th = SetValue(ShortDayNames[4]);
                    Fr = SetValue(ShortDayNames[5]);
                    Sa = SetValue(ShortDayNames[6]);
                }

                if (FullMonthNames != null && FullMonthNames.Length == 12)
                {
                    January = SetValue(FullMonthNames[0]);
                    February = SetValue(FullMonthNames[1]);
                    March = SetValue(FullMonthNames[2]);
                    April = SetValue(FullMonthNames[3]);
                    May = SetValue(FullMonthNames[4]);
                    June = SetValue(FullMonthNames[5]);
                    July = SetValue(FullMonthNames[6]);
                    August = SetValue(FullMonthNames[7]);
                    September = SetValue(FullMonthNames[8]);
                    October = SetValue(FullMonthNames[9]);
                    November = SetValue(FullMonthNames[10]);
                    December = SetValue(FullMonthNames[11]);
                }

                if (ShortMonthNames != null && ShortMonthNames.Length == 12)
                {
                    JanShort = SetValue(ShortMonthNames[0]);
                    FebShort = SetValue(ShortMonthNames[1]);
                    MarShort = SetValue(ShortMonthNames[2]);
                    AprShort = SetValue(ShortMonthNames[3]);
                    MayShort = SetValue(ShortMonthNames[4]);
                    JunShort = SetValue(ShortMonthNames[5]);
                    JulShort = SetValue(ShortMonthNames[6]);
                    AugShort = SetValue(ShortMonthNames[7]);
                    SepShort = SetValue(ShortMonthNames[8]);
                    OctShort = SetValue(ShortMonthNames[9]);
                    NovShort = SetValue(ShortMonthNames[10]);
                    DecShort = SetValue(ShortMonthNames[11]);
                }

                // These three labels skip parsing and count checks; the raw resource text goes
                // through SetValue on every construction.
                Calendar = SetValue(Lang_Web.C_Kalendarz);
                Today = SetValue(Lang_Web.C_Dzis);
                Clean = SetValue(Lang_Web.C_Wyczysc);
            }
        }
    }
}
