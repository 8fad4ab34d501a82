/*
 * Wraps a Kendo date-time picker whose Format decides whether the field holds a date, a date and
 * time, or only a time. The constructor copies settings from a DateTimeSelectorDefinition and
 * builds a DateFormat from Format, which InitializeInnerControl then uses for the picker's format
 * string and type. FieldCurrentValue parses the typed text, checks it against the minimum length
 * of the format and the SqlDateTime range, and returns either the selected date or, for time
 * formats, that time of day placed on SqlDateTime.MinValue. A nested helper groups element ids by
 * options string in Page.Items, and Render drains that store into a single script registered under
 * "SelectDate".
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Attributes;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Web.Configuration;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.DataModule.DataModel.DataBoundControls;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using bp = RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(DateTimeSelectorDefinition))]
    public class WebDateTimeTextBox : WebTextBox<KendoDateTimePickerControl>, IDateTimeTextBox, IResourceVersion
    {
        /// <summary>
        /// Per-request store kept in Page.Items under Key. It maps an options string to the list of
        /// element ids that share those options.
        /// </summary>
        private static class DateTimeSelectorHelper
        {
            private const string Key = "DateTimeSelector";

            public static void Add(Page page, string options, string id)
            {
                List<string> tmp;

                ConcurrentDictionary<string, List<string>> container = PrivateGetContainer(page);
                // When the options string is new, a fresh list is stored. The update delegate also
                // returns this same list, so if another entry appeared in between, it is replaced
                // and the id still goes into the stored list.
                if (!container.TryGetValue(options, out tmp))
                {
                    tmp = new List<string>();
                    container.AddOrUpdate(options, tmp, (s, list) => tmp);
                }
                tmp.Add(id);
            }

            private static ConcurrentDictionary<string, List<string>> PrivateGetContainer(Page page)
            {
                var container = page.Items[Key] as ConcurrentDictionary<string, List<string>>;
                if (container == null)
                {
                    container = new ConcurrentDictionary<string, List<string>>();
                    page.Items[Key] = container;
                }

                return container;
            }

            /// <summary>
            /// Returns the store and removes it from Page.Items, so the next Add or GetContainer
            /// call starts from an empty dictionary. A second Render on the same page therefore
            /// only sees ids added after the first one.
            /// </summary>
            public static ConcurrentDictionary<string, List<string>> GetContainer(Page page)
            {
                var res = PrivateGetContainer(page);

                page.Items.Remove(Key);
                return res;
            }
        }
        
        #region Properties
        #region Implementation of IDateTimeTextBox
        public bool HideInReadOnlyMode { get; set; }
        public DateTimeSelectorDefinition.Formats Format { get; set; }
        public System.Collections.Generic.List<AdditionalFieldValidator> AddValidations { get; set; }
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// Format is not assigned here, so m_timeFormat is built from the enum's default value.
        /// </summary>
        public WebDateTimeTextBox(): base (new DateTimeSelectorDefinition())
        {
            m_timeFormat = new DateFormat(Format);
        }
        public WebDateTimeTextBox(DateTimeSelectorDefinition a_boBaseControl)
            : base(a_boBaseControl)
        {
            Description = a_boBaseControl.Description;
            TabOrder = a_boBaseControl.TabOrder;
            Format = a_boBaseControl.Format;
            CustomEvents = a_boBaseControl.CustomEvents;
            AddValidations = a_boBaseControl.AddValidations;
            HideInReadOnlyMode = a_boBaseControl.HideInReadOnlyMode;
            // Must run after Format is assigned; otherwise the DateFormat would be derived from
            // the default enum value instead of the definition's format.
            m_timeFormat = new DateFormat(Format);
        }

        #endregion

        protected override void DisplayValue(object a_oValue)
        {
            // Text is written in the C# form of Format with the invariant culture, and only for a
            // bound data source and a DateTime value. Null or any other type clears the text.
            if (!string.IsNullOrEmpty(DataSource?.DataSource) && a_oValue is DateTime)
                InnerCtl.Text = ((DateTime)a_oValue).ToString(DateTimeSelectorDefinition.ConvertFormJsDateTimeFormatToCShartaDateTimeFormat(Format), DateTimeFormatInfo.InvariantInfo);
            else
                InnerCtl.Text = "";
        }

        /// <summary>
        /// There are two paths. The first handles any format other than DateOnly when the text
        /// parses under the current culture. The second handles DateOnly, unparsable text and empty
        /// text.
        /// </summary>
        protected internal override object FieldCurrentValue
        {
            get
            {
                DateTime tmp = new DateTime();
                if (Format != DateTimeSelectorDefinition.Formats.DateOnly && !string.IsNullOrEmpty(InnerCtl.Text) && DateTime.TryParse(InnerCtl.Text, out tmp))
                {
                    // A parse that lands on midnight is rejected when the text contains no
                    // "00:00", which catches text that carries no time part. The message depends
                    // on the format: time formats get the time-format message, all others get the
                    // date-or-time message.
                    if (tmp.TimeOfDay == new TimeSpan(0, 0, 0, 0) && !InnerCtl.Text.Contains("00:00:00") && tmp.TimeOfDay == new TimeSpan(0, 0, 0, 0) && !InnerCtl.Text.Contains("00:00"))
                        throw new FieldValidationException(!IsDateFormatAttribute.Test(Format) ? bp.FormsWeb.NieprawidlowyFormatCzasu : Format == DateTimeSelectorDefinition.Formats.DateOnly ? bp.FormsWeb.NieprawidlowyFormatDaty : bp.FormsWeb.NieprawidlowyFormatDatyLubGodziny, ValidClientId);

                    // Length minimums per format: DateTimeFull needs at least 19 characters and
                    // DateTimeNoSeconds at least 16, so text missing the seconds or minutes fails
                    // here even if it parses.
                    if (Format == DateTimeSelectorDefinition.Formats.DateTimeFull && InnerCtl.Text.Length < 19)
                        throw new FieldValidationException(!IsDateFormatAttribute.Test(Format) ? bp.FormsWeb.NieprawidlowyFormatCzasu : Format == DateTimeSelectorDefinition.Formats.DateOnly ? bp.FormsWeb.NieprawidlowyFormatDaty : bp.FormsWeb.NieprawidlowyFormatDatyLubGodziny, ValidClientId);
                    if (Format == DateTimeSelectorDefinition.Formats.DateTimeNoSeconds && InnerCtl.Text.Length < 16)
                        throw new FieldValidationException(!IsDateFormatAttribute.Test(Format) ? bp.FormsWeb.NieprawidlowyFormatCzasu : Format == DateTimeSelectorDefinition.Formats.DateOnly ? bp.FormsWeb.NieprawidlowyFormatDaty : bp.FormsWeb.NieprawidlowyFormatDatyLubGodziny, ValidClientId);

                    if (tmp < SqlDateTime.MinValue.Value || tmp > SqlDateTime.MaxValue.Value)
                        throw new FieldValidationException(string.Format(bp.FormsWeb.DataMusiZnajdowacSieWZakresieOd0do1, SqlDateTime.MinValue.Value.ToShortDateString(), SqlDateTime.MaxValue.Value.ToShortDateString()), ValidClientId);
                    // The result is read from SelectedDate, not from the parsed text. Time formats
                    // return SqlDateTime.MinValue plus the selected time of day, so 14:30 comes
                    // back as that minimum date at 14:30.
                    return IsDateFormatAttribute.Test(Format) ? InnerCtl.SelectedDate : SqlDateTime.MinValue.Value.Add(InnerCtl.SelectedDate.Value.TimeOfDay);
                }
                // With empty text, tmp stays at DateTime.MinValue, so the next check returns null.
                // The same happens when the text itself parses to DateTime.MinValue.
                if (!string.IsNullOrEmpty(InnerCtl.Text) && !DateTime.TryParse(InnerCtl.Text, out tmp))
                    throw new FieldValidationException(!IsDateFormatAttribute.Test(Format) ? bp.FormsWeb.NieprawidlowyFormatCzasu : Format == DateTimeSelectorDefinition.Formats.DateOnly ? bp.FormsWeb.NieprawidlowyFormatDaty : bp.FormsWeb.NieprawidlowyFormatDatyLubGodziny, ValidClientId);
                if (string.IsNullOrEmpty(InnerCtl.Text) || tmp == DateTime.MinValue)
                    return null;
                if (tmp < SqlDateTime.MinValue.Value || tmp > SqlDateTime.MaxValue.Value)
                    throw new FieldValidationException(string.Format(bp.FormsWeb.DataMusiZnajdowacSieWZakresieOd0do1, SqlDateTime.MinValue.Value.ToShortDateString(), SqlDateTime.MaxValue.Value.ToShortDateString()), ValidClientId);
                return IsDateFormatAttribute.Test(Format) ? InnerCtl.SelectedDate : SqlDateTime.MinValue.Value.Add(InnerCtl.SelectedDate.Value.TimeOfDay);
            }
        }

        /// <summary>
        /// Looks up the enum member whose StringValue equals a_format. When none matches,
        /// FirstOrDefault yields the enum's default value.
        /// </summary>
        private static DateTimeSelectorDefinition.Formats GetFormat(string a_format)
        {
            return Enum.GetValues(typeof(DateTimeSelectorDefinition.Formats)).OfType<DateTimeSelectorDefinition.Formats>().FirstOrDefault(a_f => StringValueAttribute.GetValue(a_f) == a_format);
        }

        protected override void InitializeInnerControl()
        {
            CssClass = "CSS_DD";
            // For a one-part format, TimeFormat is null and concatenates as empty, so the format
            // string ends with a single trailing space.
            InnerCtl.DateTimeFormat = m_timeFormat.CSharp.DateFormat + " " + m_timeFormat.CSharp.TimeFormat;
            InnerCtl.DateTimeType = ConvertFormatToDateTimeType(Format);
            InnerCtl.PlaceHolder = "_";
            // The JavaScript form of the format is exposed to the page as a "format" attribute on
            // the inner control.
            InnerCtl.Attributes.Add("format", StringValueAttribute.GetValue(Format));
            InnerCtl.EnableViewState = false;
        }

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_wcInnerControl);
        }

        protected override void SetControlsReadOnly()
        {
            base.SetControlsReadOnly();
            // After the base read-only handling, the inner picker is both made read-only and
            // styled as disabled.
            InnerCtl.ReadOnly = true;
            InnerCtl.SetAsDisabled();
        }
        public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
        {
            base.Page_PreRenderComplete(a_sender, a_e);
            if (!Description.IsNullOrEmpty())
            {
                InnerCtl.ToolTip = Description.GetValue(this);
            }
            // The button is hidden only when HideInReadOnlyMode is set and the computed mode is
            // ReadOnly.
            InnerCtl.ShowCalendarButton = !HideInReadOnlyMode || ComputedControlReadOnlyMode != Common.Enums.ReadOnlyMode.ReadOnly;
        }

        protected override void Render(HtmlTextWriter a_writer)
        {
            var all = DateTimeSelectorHelper.GetContainer(Page);
            // Each options group becomes one call. Options "o" with ids a and b give "DsF(o,
            // a,b);", and all calls are joined and registered before the control renders.
            var tmp = all.Select(x => "DsF(" + x.Key + ", " + string.Join(",", x.Value) + ");");
            JsArgumentsHelper.AddSimpleJs(Page, "SelectDate", string.Join("", tmp));
            base.Render(a_writer);
        }

        /// <summary>
        /// Any format not listed falls back to DateTimeType.DateTime.
        /// </summary>
        private static DateTimeType ConvertFormatToDateTimeType(DateTimeSelectorDefinition.Formats a_format)
        {
            switch (a_format)
            {
                case DateTimeSelectorDefinition.Formats.DateTimeFull:
                    return DateTimeType.DateTime;
                case DateTimeSelectorDefinition.Formats.DateTimeNoSeconds:
                    return DateTimeType.DateTimeXml;
                case DateTimeSelectorDefinition.Formats.DateOnly:
                    return DateTimeType.Date;
                case DateTimeSelectorDefinition.Formats.TimeNoSeconds:
                    return DateTimeType.TimeXml;
                case DateTimeSelectorDefinition.Formats.TimeFull:
                    return DateTimeType.Time;
                default:
                    return DateTimeType.DateTime;
            }
        }

        private readonly DateFormat m_timeFormat;

        protected override bool IsContentEmpty()
        {
            // Text that is null, empty or only whitespace counts as empty.
            return string.IsNullOrEmpty(InnerCtl.Text) || InnerCtl.Text.Trim() == "";
        }

        public override void SetStateDependentStyle(ControlState a_state)
        {
            // READONLY_ICONRRECT gets the same incorrect styling as INCORRECT, without the
            // disabled look. NORMAL and unlisted states change nothing.
            switch (a_state)
            {
                case ControlState.READONLY:
                    InnerCtl.SetAsDisabled();
                    break;
                case ControlState.INCORRECT:
                    InnerCtl.SetAsIncorrect();
                    break;
                case ControlState.READONLY_ICONRRECT:
                    InnerCtl.SetAsIncorrect();
                    break;
                case ControlState.NORMAL:
                default:
                    break;
            }
        }
        public string Version => RentaRel.BusinessPlatform.Core.PlatformVersion.VBPVersion;
        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var rec = base.GetCtlTreeRecord(a_referencedPaths);
            // Format is exposed as its converted C# format string rather than as the enum name.
            FillCtlTree(rec, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(Format), () => DateTimeSelectorDefinition.ConvertFormJsDateTimeFormatToCShartaDateTimeFormat(Format) },
                { nameof(HideInReadOnlyMode), () => HideInReadOnlyMode },
            });
            return rec;
        }
    }

    /// <summary>
    /// Splits both the C# and JavaScript forms of a format on a space. Two parts on each side give
    /// date and time parts and set IsTimeSet. One part on each side fills only DateFormat. Any
    /// other combination leaves JavaScript and CSharp null.
    /// </summary>
    class DateFormat
    {
        public Format JavaScript { get; private set; }
        public Format CSharp { get; private set; }
        public bool IsTimeSet { get; private set; }

        public DateFormat(DateTimeSelectorDefinition.Formats a_format)
        {
            var tmpCSharp = DateTimeSelectorDefinition.ConvertFormJsDateTimeFormatToCShartaDateTimeFormat(a_format).Split(' ');
            var tmpJs = StringValueAttribute.GetValue(a_format).Split(' ');
            if (tmpJs.Length == 2 && tmpCSharp.Length == 2)
            {
                JavaScript = new Format(tmpJs[0], tmpJs[1]);
                CSharp = new Format(tmpCSharp[0], tmpCSharp[1]);

                IsTimeSet = true;
                return;
            }
            if (tmpJs.Length == 1 && tmpCSharp.Length == 1)
            {
                JavaScript = new Format(tmpJs[0]);
                CSharp = new Format(tmpCSharp[0]);
            }
        }

        /// <summary>
        /// Holds the date part and an optional time part. TimeFormat stays null when the
        /// one-argument constructor is used.
        /// </summary>
        public class Format
        {
            public string DateFormat { get; private set; }
            public string TimeFormat { get; private set; }

            public Format(string a_dateFormat)
            {
                DateFormat = a_dateFormat;
            }

            public Format(string a_dateFormat, string a_timeFormat)
            {
                DateFormat = a_dateFormat;
                TimeFormat = a_timeFormat;
            }
        }
    }
}
