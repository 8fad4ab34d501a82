/*
 * A decimal text box that shows a "%" label to the right of its input. With ConvertToFraction set,
 * the number typed is a percentage while the value handed on is a fraction. FieldCurrentValue
 * divides the entered number by 100, and DisplayValue multiplies a stored value by 100 before
 * showing it. Scale and ValidateCondition allow two fewer decimal places in that mode.
 * ValidateControl checks decimal values against DecimalMinValue and DecimalMaxValue, dividing both
 * bounds by 100 when converting, so the bounds stay in percent. The input sits in a one-row table,
 * and that table is what gets hidden or shown.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;

    using Attributes;

    using Common.Enums;

    using ControlDefinitions;

    using ControlInterfaces;

    using Forms.Enums;

    using Framework;

    using Utility;

    using VTS2.Base.Data;

    /// <summary>
    /// Percent decimal text box control
    /// </summary>
    [ControlDefinitionAttribute(typeof(PercentTextBoxDefinition))]
    public class PercentTextBox : WebDecimalTextBox, IPercentTextBoxDefinition
    {
        // Inner Table Container
        private Table m_tabContainer;

        /// <summary>
        /// Instantiate new object and initialize it with values of the given PercentTextBoxDefinition
        /// </summary>
        /// <param name="a_boFieldTextBoxDecimalPercent">Definition entity which contains control data</param>
        public PercentTextBox(PercentTextBoxDefinition a_boFieldTextBoxDecimalPercent)
            : base(a_boFieldTextBoxDecimalPercent)
        {
            DecimalMaxValue = a_boFieldTextBoxDecimalPercent.DecimalMaxValue;
            DecimalMinValue = a_boFieldTextBoxDecimalPercent.DecimalMinValue;
            ConvertToFraction = a_boFieldTextBoxDecimalPercent.ConvertToFraction;
        }

        /// <summary>
        /// Minumal value allowed by control
        /// </summary>
        public decimal DecimalMinValue { get; set; }

        /// <summary>
        /// Maximal value allowed by control
        /// </summary>
        public decimal DecimalMaxValue { get; set; }

        /// <summary>
        /// When true, the user types a percentage and the control works with the fraction: 12.5
        /// typed means 0.125.
        /// </summary>
        public bool ConvertToFraction { get; set; }

        public override string ValidClientId
        {
            get { return m_wcInnerControl.ClientID; }
        }

        protected internal override object FieldCurrentValue
        {
            get
            {
                // Conversion applies only when enabled and a value exists. The base value must be
                // a boxed decimal for the cast below; 12.5 yields 0.125.
                if (!ConvertToFraction || base.FieldCurrentValue == null)
                {
                    return base.FieldCurrentValue;
                }
                else
                {
                    return ((decimal)base.FieldCurrentValue) / 100;
                }
            }
        }

        public override int Scale
        {
            get
            {
                // Dividing by 100 moves the point two places, so base Scale 4 reports 2 here.
                return ConvertToFraction ? base.Scale - 2 : base.Scale;
            }
        }

        /// <summary>
        /// View data if any assigned
        /// </summary>
        protected override void DisplayValue(object value)
        {
            var valueToDisplay = value;
            if (ConvertToFraction && valueToDisplay != null)
            {
                // Adding 0.00m forces a scale of at least two, and multiplying by 100 keeps that
                // scale, so the last two digits are always zeros.
                var percent = 100;
                var result = (((decimal?) valueToDisplay + 0.00m) * percent).ToString();
                // The two trailing zeros are dropped, then any dangling separator; both ',' and
                // '.' are trimmed because ToString uses the current culture. Examples: 0.125
                // becomes "12.500", then "12.5"; 0.5 becomes "50.00", then "50.", then "50".
                valueToDisplay = result.Length > 2 ? result.Substring(0, result.Length - 2).Trim(',','.') : "0";
            }
            // A null value leaves the text box text unchanged rather than clearing it.
            if (valueToDisplay != null)
            {
                ValidatePrecisionAndScale(valueToDisplay.ToString());
                ((TextBox)InnerCtl).Text = valueToDisplay.ToString();
            }
        }

        /// <summary>
        /// Function completes control collection
        /// </summary>
        protected override void FillControlCollection()
        {
            // Only builds the inner control and its table; the base FillControlCollection is not
            // called.
            InitializeInnerControl();
        }

        /// <summary>
        /// Function initializes inner control and surrounds it with some additional control if any
        /// </summary>
        protected override void InitializeInnerControl()
        {
            // The base call creates m_wcInnerControl, which the table below then hosts, so this
            // call must come first.
            base.InitializeInnerControl();
            m_tabContainer = new Table { CellPadding = 0, CellSpacing = 0 };
            var label = new System.Web.UI.WebControls.Label { Text = "%", Width = Unit.Percentage(100) };
            var tableRow = new TableRow();
            var contentCell = new TableCell();
            // A fixed 15-pixel, right-aligned cell holds the "%" label.
            var descriptionCell = new TableCell { Width = 15, HorizontalAlign = HorizontalAlign.Right };
            contentCell.Controls.Add(m_wcInnerControl);
            descriptionCell.Controls.Add(label);
            tableRow.Cells.AddRange(new[] { contentCell, descriptionCell });
            m_tabContainer.Rows.Add(tableRow);

            // Inside a WebFlowLayoutPanel the table and input get fixed pixel widths, which leaves
            // 15 pixels for the label. Elsewhere the table fills its parent.
            if (ParentContainer is WebFlowLayoutPanel)
            {
                m_tabContainer.Width = 115;
                m_wcInnerControl.Width = 100;
            }
            else
            {
                m_tabContainer.Width = Unit.Percentage(100);
            }

            // Only the table is added to this control's collection, with the input nested inside
            // it.
            Controls.Add(m_tabContainer);
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            var baseValidationSucceeded = base.ValidateControl(a_controlValidationCtx);

            // Range checks are skipped when there is no limitation or no value, or under
            // RequiredWhenValueProvided validation. The base result is then returned unchanged.
            if (RangeLimitation == NumberRangeLimitation.None || Value == null || a_controlValidationCtx.RvtValidation == Forms.Validation.RequiedValidationType.RequiredWhenValueProvided)
            {
                return baseValidationSucceeded;
            }

            // Only decimal values are range-checked; other types keep the base result.
            if (Value is decimal value)
            {
                // Example with bounds 0–50 and conversion on: 0.6 exceeds 50/100 = 0.5 and fails.
                // The message still shows the bounds in percent.
                if ((ConvertToFraction ? value < DecimalMinValue / 100 || value > DecimalMaxValue / 100 : value < DecimalMinValue || value > DecimalMaxValue))
                {
                    a_controlValidationCtx.LValidationErrors.Add(new Validation.ControlError(this, 
                        string.Format(Resources.Lang.FormsWeb.WartoscMusiZawieracSieWDopuszczalnymZakresie01, DecimalMinValue, DecimalMaxValue), true));
                    baseValidationSucceeded = false;
                }
            }

            return baseValidationSucceeded;
        }

        /// <summary>
        /// Every client-side postback event is routed to the OnChanged handler, with the event kind
        /// passed along.
        /// </summary>
        protected override void RaisePostBackEvent(ClientSideEvents a_event)
        {
            RaiseEvent(OnChanged, a_event);
        }

        /// <summary>
        /// Helps set control visibility
        /// </summary>
        protected override void SetControlVisibility()
        {
            // Hides or shows the table so the "%" label follows the input.
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_tabContainer);
        }

        /// <summary>
        /// Returns true when a part is too long. Example: Precision 6 with scale 2 allows four
        /// integer digits and two decimals, so "12345.6" fails.
        /// </summary>
        protected override bool ValidateCondition(string integer, string @decimal)
        {
            var scale = ConvertToFraction ? Scale : OriginalScale;
            return integer.Length > Precision - scale || @decimal.Length > scale;
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var record = base.GetCtlTreeRecord(a_referencedPaths);
            // Adds the bounds and the conversion flag to the control-tree record.
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(DecimalMinValue), () => DecimalMinValue },
                { nameof(DecimalMaxValue), () => DecimalMaxValue },
                { nameof(ConvertToFraction), () => ConvertToFraction }
            });
            return record;
        }
    }
}
