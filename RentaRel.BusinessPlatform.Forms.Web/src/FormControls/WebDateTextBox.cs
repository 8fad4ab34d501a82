/*
 * Wraps a Kendo date picker as a form field. It copies its settings from a DatePickerDefinition,
 * limits the selectable dates to a window of years around the current year, and turns the picker's
 * selection into the field value. Reading FieldCurrentValue checks the typed text against the
 * current UI culture and the range SqlDateTime can store before returning the selected date.
 * DisplayValue writes a date back only when a data source is bound. After pre-render, the calendar
 * button and tooltip are set from the stored flags and description, and GetCtlTreeRecord exposes
 * the copied settings by name.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.Framework.Environment;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(DatePickerDefinition))]
    public class WebDateTextBox : WebTextBox<KendoDatePickerControl>, IDateTextBox
    {
        #region Properties
        #region IDateTextBox

        public System.Collections.Generic.List<Forms.Validation.Validations.AdditionalFieldValidator> AddValidations { get; set; }

        public bool ShowCalendarButton { get; set; }
        public bool HideInReadOnlyMode { get; set; }

        /// <summary>
        /// Number of years counted back from the current year. InitializeInnerControl turns it into
        /// MinDate as 1 January of that year, so YearFrom = 3 allows dates from the start of the
        /// year three years ago.
        /// </summary>
        public int YearFrom { get; set; }

        /// <summary>
        /// Number of years counted forward from the current year. With YearTo = 2, MaxDate becomes
        /// 31 December of the year two years after the current one.
        /// </summary>
        public int YearTo { get; set; }
        #endregion
        #endregion
        #region Constructor
        public WebDateTextBox(DatePickerDefinition a_boFieldTextBoxDateTime)
            : base(a_boFieldTextBoxDateTime)
        {
            AddValidations = a_boFieldTextBoxDateTime.AddValidations;
            ShowCalendarButton = a_boFieldTextBoxDateTime.ShowCalendarButton;
            YearFrom = a_boFieldTextBoxDateTime.YearFrom;
            YearTo = a_boFieldTextBoxDateTime.YearTo;
            HideInReadOnlyMode = a_boFieldTextBoxDateTime.HideInReadOnlyMode;

        }

        #endregion

        protected override void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        /// <summary>
        /// The raw text is checked first, so malformed input raises a validation error even when
        /// the picker holds no SelectedDate. After that, an empty selection yields null, and a
        /// selected date outside the SqlDateTime range is rejected.
        /// </summary>
        protected internal override object FieldCurrentValue
        {
            get
            {
                DateTime tmp;
                if (!string.IsNullOrEmpty(InnerCtl.Text))
                {
                    if (!DateTime.TryParse(InnerCtl.Text, CultureInfo.CurrentUICulture, DateTimeStyles.None, out tmp))
                        throw new FieldValidationException(Localization.InvalidDateFormat, ValidClientId);
                }
                if (InnerCtl.SelectedDate == null)
                    return null;
                if (InnerCtl.SelectedDate.Value < SqlDateTime.MinValue.Value || InnerCtl.SelectedDate.Value > SqlDateTime.MaxValue.Value)
                    throw new FieldValidationException(string.Format(Localization.DateMustBeBetween0And1, SqlDateTime.MinValue.Value.ToShortDateString(), SqlDateTime.MaxValue.Value.ToShortDateString()));
                return InnerCtl.SelectedDate.Value;
            }
        }

        protected override void DisplayValue(object a_oValue)
        {
            if (InnerCtl != null)
            {
                // A date is shown only when a data source name is set and the value is not null.
                // Any other case clears the selection.
                if (!string.IsNullOrEmpty(DataSource?.DataSource) && a_oValue != null)
                    InnerCtl.SelectedDate = (DateTime)a_oValue;
                else
                    InnerCtl.SelectedDate = null;
            }
        }

        protected override void InitializeInnerControl()
        {
            // Both limits are built as year-month-day strings and parsed with the "pl" culture.
            var culture = new CultureInfo("pl");
            int year = DateTimeApp.Now.Year;
            InnerCtl.MaxDate = DateTime.Parse((year + YearTo) + "-12-31", culture);
            InnerCtl.MinDate = DateTime.Parse((year - YearFrom) + "-01-01", culture);
        }

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl);
        }
        public override void Page_PreRenderComplete(object sender, EventArgs e)
        {
            base.Page_PreRenderComplete(sender, e);
            // The button is shown only when ShowCalendarButton is true and the control is not
            // hidden by read-only mode. For example, with HideInReadOnlyMode set and a computed
            // ReadOnly mode, the button is hidden even if ShowCalendarButton is true.
            InnerCtl.ShowCalendarButton = ShowCalendarButton && (!HideInReadOnlyMode || ComputedControlReadOnlyMode != Common.Enums.ReadOnlyMode.ReadOnly);
            if (!Description.IsNullOrEmptyOrDefault())
            {
                InnerCtl.ToolTip = Description.GetValue(this);
            }
        }

        protected override bool IsContentEmpty()
        {
            // Emptiness is judged on the resolved Value rather than on the typed text.
            return Value == null;
        }
        public override void SetStyle(string a_style)
        {
            InnerCtl.AddClass(a_style);
        }

        public override void SetStateDependentStyle(ControlState a_state)
        {
            // NORMAL and any unlisted state leave the styling unchanged.
            switch (a_state)
            {
                case ControlState.READONLY:
                    InnerCtl.SetAsDisabled();
                    break;
                case ControlState.INCORRECT:
                    InnerCtl.SetAsIncorrect();
                    break;
                case ControlState.READONLY_ICONRRECT:
                    InnerCtl.SetAsReadOnlyIncorrect();
                    break;
                case ControlState.NORMAL:
                default:
                    break;
            }
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
        }

        public override System.Collections.Generic.List<string> GetTabOrderSortedControlIds()
        {
            var lsOrder = new System.Collections.Generic.List<string>();
            // The inner control's client id is the only entry. The list stays empty when the inner
            // control has not been created.
            if (InnerCtl != null)
            {
                lsOrder.AddRange(new[] { InnerCtl.ClientID });
            }
            return lsOrder;
        }

        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(System.Collections.Generic.HashSet<string> a_referencedPaths)
        {
            var rec = base.GetCtlTreeRecord(a_referencedPaths);
            // The four picker settings are added under their property names, each supplied as a
            // delegate that returns the current value.
            FillCtlTree(rec, a_referencedPaths, new System.Collections.Generic.Dictionary<string, Func<object>>
            {
                { nameof(YearFrom), () => YearFrom },
                { nameof(YearTo), () => YearTo },
                { nameof(ShowCalendarButton), () => ShowCalendarButton },
                { nameof(HideInReadOnlyMode), () => HideInReadOnlyMode },
            });
            return rec;
        }
    }
}
