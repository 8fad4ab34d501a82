/*
 * Provides a date filter made of a date or date-time picker and, when CompareOperatorVisible is
 * set, a combo of <=, = and >= operators. DoSetUpSpecific reads the visibility flags that
 * BuildControlTree uses to create the controls. DoSetUpAfterBuildingControlTree then sets the
 * compare mode, which needs the combo to exist. Text input is not parsed at once: ConvertUserInput
 * stores it as a keyword, and SetKeywordValue later turns it into a date. DoModifyQuery converts
 * the date and operator into one or two range restrictions on FilterColumn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.Framework.Environment;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    /// <summary>
    /// Flavour field that converts <see cref="DateTime"/> value with restriction into date calendar control
    /// and dropdown combination. Dropdown contains compare operators.
    /// </summary>
    public class DateField : StandardField
    {
        /// <summary>
        /// Display texts of the operator options; the option values are the Restrict.OP names.
        /// </summary>
        private const string LowerOrEqual = "<=";
        private const string Equal = "=";
        private const string GreaterOrEqual = ">=";
        /// <summary>
        /// Last non-empty text given to ConvertUserInput, applied to the calendar later by
        /// SetKeywordValue.
        /// </summary>
        private string _keyword;
        /// <summary>
        /// True only while Reset runs, letting SetKeywordValue reapply the keyword even during a
        /// postback.
        /// </summary>
        private bool _resetMode;

        protected KendoStringComboBoxControl Operators;
        protected KendoDatePickerControl Calendar;
        /// <summary>
        /// When set, SetKeywordValue applies only literal dates and skips @ keywords, unless
        /// AutoRun is on.
        /// </summary>
        public bool IsFromViewState;

        public Restrict.OP CompareMode
        {
            get
            {
                // An empty selection is replaced by the default, both in the combo and in the
                // returned mode.
                if (Operators != null && Operators.SelectedValue == string.Empty)
                {
                    Operators.SelectedValue = DefaultCompareMode.ToString();
                    return DefaultCompareMode;
                }
                // Without the combo (operators hidden), the default mode is always used.
                return Operators != null ? MapOperator(Operators.SelectedValue) : DefaultCompareMode;
            }
            set
            {
                // Has no effect until the operator combo exists.
                if (Operators != null)
                    Operators.SelectedValue = value.ToString();
            }
        }

        /// <summary>
        /// The default compare mode for a field.
        /// </summary>
        public Restrict.OP DefaultCompareMode { get; set; }

        /// <summary>
        /// Checks whether or not will the time part be visible.
        /// </summary>
        public bool TimePartVisible { get; set; }

        /// <summary>
        /// Gets or sets current value of the datetime for flavour.
        /// </summary>
        public DateTime? CurrentDateTime
        {
            get { return Calendar.SelectedDate; }
            set { Calendar.SelectedDate = value; }
        }

        /// <summary>
        /// Checks whether or not will the compare operator be visible.
        /// </summary>
        public bool CompareOperatorVisible { get; set; } = true;

        /// <summary>
        /// Builds all controls and sets up the data.
        /// </summary>
        /// <param name="ffFlavour">Desired field structure that provides all information for setting up the field.</param>
        public DateField(StandardFieldFlavour ffFlavour) : base(ffFlavour) { }

        private void BuildControlCalendar()
        {
            // Date-time mode uses a format with seconds, in line with the one-second window
            // DoModifyQuery builds; date mode uses a long date format.
            if (TimePartVisible)
            {
                Calendar = new KendoDateTimePickerControl
                {
                    ID = "m_dpcCalendar",
                    DateTimeType = TimePartVisible ? DateTimeType.DateTime : DateTimeType.Date
                };
                Calendar.DateTimeFormat = CultureTools.GetCorrectDateTimeFormat(Common.DateTimeFormat.DateFormatWithSeconds);
            }
            else
            {
                Calendar = new KendoDatePickerControl() { ID = "m_dpcCalendar" };
                Calendar.DateTimeFormat = CultureTools.GetCorrectDateTimeFormat(Common.DateTimeFormat.LongDateFormat);
            }

            // DefaultInput must be a DateTime when set, or the cast throws.
            if (DefaultInput != null) Calendar.SelectedDate = (DateTime)DefaultInput;

            // In auto-run the picker is hidden and AutoRunInput supplies the date instead.
            Calendar.Visible = !AutoRun;
            Calendar.EnableViewState = false;
            Calendar.CssClass = "CSS_TextBox";
        }

        private void BuilControlDropDownList()
        {
            Operators = new KendoStringComboBoxControl();
            // The option values are the enum names, which MapOperator compares back to
            // Restrict.OP.
            Operators.AddOption(LowerOrEqual, Restrict.OP.AreLowerThanOrEqual.ToString());
            Operators.AddOption(Equal, Restrict.OP.AreEqual.ToString());
            Operators.AddOption(GreaterOrEqual, Restrict.OP.AreGreaterThanOrEqual.ToString());
            Operators.ID = "m_ddlcOperators";
            Operators.Visible = !AutoRun;
            Operators.EnableViewState = false;
        }

        protected override void BuildControlTree()
        {
            // Operators is added first, so it becomes child 0 and the calendar child 1; without
            // it, the calendar is child 0.
            if (CompareOperatorVisible)
            {
                BuilControlDropDownList();
                this.AddParsedSubObject(Operators);
            }
            BuildControlCalendar();
            this.AddParsedSubObject(Calendar);

            this.SetRenderMethodDelegate(RenderControl);
        }

        private void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            // Renders child 0 then child 1: the combo then the calendar, or the calendar alone.
            parameterContainer.Controls[0].RenderControl(output);
            if (CompareOperatorVisible) parameterContainer.Controls[1].RenderControl(output);
        }

        public override object UserInput
        {
            get { return Calendar.SelectedDate; }
            set
            {
                // ConvertUserInput only records the string as the keyword and returns null, so the
                // picker is cleared until SetKeywordValue applies the keyword.
                Calendar.SelectedDate = (DateTime?)ConvertUserInput((string)value);
            }
        }

        public override string JavaScriptInputValue
        {
            get
            {
                if (AutoRun)
                {
                    if (AutoRunInput != null)
                        return "\'" + AutoRunInput + "\'";
                    return "\'\'";
                }
                // Calls the helper that RenderGetValueScript registers during OnPreRender.
                return "vGetDateWhenValid('" + Calendar.ClientID + "')";
            }
        }

        protected override object ConvertUserInput(string input)
        {
            if (!string.IsNullOrEmpty(input))
            {
                // dd.mm.yyyy or @Today or @Now or @Dziś or @Teraz
                _keyword = input;
            }
            // Always null; the date is resolved later by SetKeywordValue from the stored keyword.
            return null;
        }

        public override void SetKeywordValue(IDictionary htParams)
        {
            if (_keyword != null)
            {
                // Keywords apply in auto-run, or on a first load or during Reset, and then only if
                // the value did not come from view state; && binds tighter than || here.
                if (AutoRun || ((Calendar?.Page != null && !Calendar.Page.IsPostBack || _resetMode) && !IsFromViewState))
                {
                    // The patterns match anywhere in the text, case-insensitively, so "@today"
                    // selects today's date.
                    if (Regex.IsMatch(_keyword, "@Today|@Dziś", RegexOptions.IgnoreCase))
                    {
                        Calendar.SelectedDate = DateTimeApp.Today;
                    }
                    else if (Regex.IsMatch(_keyword, "@Now|@Teraz", RegexOptions.IgnoreCase))
                    {
                        Calendar.SelectedDate = DateTimeApp.Now;
                    }
                    else
                    {
                        // Any other text goes through DateTime.Parse in the current culture, which
                        // throws if the text is not a date.
                        Calendar.SelectedDate = DateTime.Parse(_keyword);
                    }
                }
                else if (IsFromViewState && !_keyword.ToCharArray().Contains('@'))
                {
                    // From view state only literal dates are applied; text containing '@' leaves
                    // the picker unchanged.
                    Calendar.SelectedDate = DateTime.Parse(_keyword);
                }
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            Calendar.Attributes["title"] = GetTitle();
            Calendar.Attributes["parentId"] = this.ClientID;

            if (Operators != null)
            {
                Operators.Attributes["title"] = GetTitle();
                Operators.Attributes["parentId"] = this.ClientID;
            }

            // Emits the vGetDateWhenValid helper that JavaScriptInputValue calls.
            RenderGetValueScript();
        }

        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            // The cast throws unless the flavour is a DateFieldSpecificFlavour. These flags decide
            // which controls BuildControlTree creates and which picker type is used.
            DateFieldSpecificFlavour flavour2 = (DateFieldSpecificFlavour)flavour;
            CompareOperatorVisible = flavour2.CompareOperatorVisible;
            TimePartVisible = flavour2.TimePartVisible;
        }

        protected override void DoSetUpAfterBuildingControlTree(StandardFieldFlavour flavour)
        {
            base.DoSetUpAfterBuildingControlTree(flavour);

            // Set only after the tree is built because the CompareMode setter does nothing without
            // the combo. The same value also becomes the default that Reset restores.
            CompareMode = ((DateFieldSpecificFlavour)flavour).CompareMode;
            DefaultCompareMode = ((DateFieldSpecificFlavour)flavour).CompareMode;
        }

        public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            //Create restrict from value entered
            DateTime? dateTimeValue = CurrentDateTime;
            // An auto-run input replaces the picker value and must be a DateTime.
            if (AutoRun && AutoRunInput != null)
                dateTimeValue = (DateTime)AutoRunInput;

            // No date, or DateTime.MinValue, means no restriction is added.
            if (!dateTimeValue.HasValue || dateTimeValue == DateTime.MinValue)
                return;

            DateTime value;
            DateTime valueUpperBound;

            // The selected point is widened to a half-open window [value, upper): one second long
            // in date-time mode, one day long in date mode. For example, 2012-05-23 14:30 in date
            // mode gives [2012-05-23, 2012-05-24).
            if (TimePartVisible)
            {
                value = dateTimeValue.Value;
                valueUpperBound = dateTimeValue.Value.AddSeconds(1);    // set to x:xx:00.00 + 1s
            }
            else
            {
                value = dateTimeValue.Value.Date;
                valueUpperBound = dateTimeValue.Value.Date.AddDays(1);  // set tp xx.xx.xx 0:0:0 + 1 day
            }

            // Equal keeps the whole window, <= keeps everything before the window's end so the
            // whole selected day counts, and >= keeps everything from its start. Any other mode
            // adds nothing.
            switch (CompareMode)
            {
                case Restrict.OP.AreEqual:
                    newRestricts.Add(new Restrict(FilterColumn, valueUpperBound, Restrict.OP.AreLowerThan));        // column lower than Date x + 1s/1d, e.g. 2012-05-23 00:15:00 or 2012.05.24
                    newRestricts.Add(new Restrict(FilterColumn, value, Restrict.OP.AreGreaterThanOrEqual));                // column greater than Date x, e.g. 2012-05-23 00:15:59.99 or 2012.05.23
                    break;
                case Restrict.OP.AreLowerThanOrEqual:
                    newRestricts.Add(new Restrict(FilterColumn, valueUpperBound, Restrict.OP.AreLowerThan));         // lower than Date x + 1s/1d, e.g. 2012-05-23 00:15:00 or 2012.05.24
                    break;
                case Restrict.OP.AreGreaterThanOrEqual:
                    newRestricts.Add(new Restrict(FilterColumn, value, Restrict.OP.AreGreaterThanOrEqual));                 // greater than Date x, e.g. 2012-05-23 00:15:59.99 or 2012.05.23
                    break;
            }
        }

        public override bool Validate(List<string> errors, List<string> warnings)
        {
            // There is nothing to check in auto-run, without an error list, or with an empty
            // picker.
            if (AutoRun || errors == null || string.IsNullOrEmpty(Calendar.Text)) return true;

            // DateTime.MaxValue combined with >= is rejected as a narrowing error before any
            // parsing.
            if (Calendar.SelectedDate == DateTime.MaxValue && CompareMode == Restrict.OP.AreGreaterThanOrEqual)
            {
                errors.Add(string.Format(Localization.AnErrorOccurredInField0InvalidDateNarrowing, GetTitle()));
                return false;
            }

            // The picker text is parsed again in the current culture.
            if (!DateTime.TryParse(Calendar.Text, out var val))
            {
                errors.Add(string.Format(Localization.AnErrorOccurredInField0InvalidDate, GetTitle()));
                return false;
            }

            // SqlDateTime.MinValue is 1753-01-01, the lowest date the SQL Server datetime type
            // holds, so earlier dates are rejected.
            if (val < System.Data.SqlTypes.SqlDateTime.MinValue.Value)
            {
                errors.Add(string.Format(Localization.AnErrorOccurredInField0DateMustBeEarlierThan01011753, GetTitle()));
                return false;
            }

            return true;
        }

        public override void Reset()
        {
            base.Reset();
            // The order matters: the flag must be set before SetKeywordValue so the keyword is
            // reapplied even on a postback, and cleared afterwards. The null argument is not read.
            CompareMode = DefaultCompareMode;
            _resetMode = true;
            SetKeywordValue(null);
            _resetMode = false;
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            List<string> idList = new List<string>();
            // Tab order follows render order: the operators come before the calendar.
            if (CompareOperatorVisible)
                idList.Add(Operators.ClientID);
            idList.Add(Calendar.ClientID);
            return idList;
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                var baseValue = new Dictionary<string, object>()
                        {
                                {"value", Calendar.JavaScriptValue}
                        };
                // The operator is included only when the combo was built.
                if (Operators != null)
                    baseValue.Add("operator", Operators.JavaScriptValue);

                return baseValue;
            }
        }

        public override void SetValue(Filter filter)
        {
            if (Operators != null)
                Operators.SelectedValue = filter.Operator.ToString();

            string value = (string)filter.Value;
            if (!string.IsNullOrEmpty(value))
            {
                // Text that DateTime.TryParse accepts is used as is. Otherwise the value is
                // wrapped in single quotes and read as a JSON date string by Json.NET. The result
                // is then passed to DateTimeApp.ToLocalTimeApp.
                Calendar.SelectedDate = DateTimeApp.ToLocalTimeApp(DateTime.TryParse(value, out var output) ? output : JsonConvert.DeserializeObject<DateTime>($"'{filter.Value}'"));
            }
        }

        // maps the selected value of the dropdown list into combined restrict value
        private static Restrict.OP MapOperator(string value)
        {
            // Text matching no name yields default(Restrict.OP) from FirstOrDefault.
            return new List<Restrict.OP>
                       {
                               Restrict.OP.AreEqual,
                               Restrict.OP.AreLowerThanOrEqual,
                               Restrict.OP.AreGreaterThanOrEqual
                       }.FirstOrDefault(op => value == op.ToString());
        }

        private void RenderGetValueScript()
        {
            // Registered under a fixed key. The function returns the value of the element whose id
            // is the given client id followed by '__ctl0'.
            ClientScriptProxy.Current.RegisterStartupScript(
                    this, this.Page.GetType(), "function vGetDateWhenValid",
                    "<SCRIPT language=\"javascript\"><!--\n" +
                    "function vGetDateWhenValid(cliID)\n" +
                    "{\n" +
                    "return document.getElementById(cliID + '__ctl0').value;\n" +
                    "}\n // --></" + "SCRIPT>\n", false);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // With operators shown, the children are wrapped in a div with the l-filter and
            // l-combined classes.
            if (CompareOperatorVisible)
            {
                writer.Write("<div class=\"" + "l-filter" + " " + "l-combined" + "\">");
                RenderInternal(writer);
                writer.Write("</div>");
            }
            else
                base.Render(writer);
        }
    }
}
