/*
 * Binds a plain string field to a Kendo-based text box that can be single-line, multi-line or
 * masked as a password, and that can show a character count. The constructor copies the
 * definition's settings. InitializeInnerControl turns them into the inner control's text mode,
 * rows and maximum length, taken from the configured limit or from the bound field's text length.
 * Validation adds a maximum-length check on top of the base checks, and read-only mode hides the
 * character count.
 */
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using System.Collections.Generic;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.VersionServer.Library.Enum;
using System.Web.UI.WebControls;
using System.Web.UI;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(StringTextBoxDefinition))]
    public class WebStringTextBox : WebTextBox<StringTextBoxView>, IStringTextBox
    {

        #region Constructor

        public WebStringTextBox(StringTextBoxDefinition a_boFieldTextBoxString) :
            base(a_boFieldTextBoxString)
        {
            AddValidations = a_boFieldTextBoxString.AddValidations;
            NumberOfLines = a_boFieldTextBoxString.NumberOfLines;
            IsSignsNumberVisible = a_boFieldTextBoxString.IsSignsNumberVisible;
            MaskMode = a_boFieldTextBoxString.MaskMode;
            MaxLenghtLimitation = a_boFieldTextBoxString.MaxLenghtLimitation;
        }

        #endregion

        #region Properties

        public int MaxLenghtLimitation { get; set; }

        public List<AdditionalFieldValidator> AddValidations { get; set; }

        public int NumberOfLines { get; set; }
        public bool IsSignsNumberVisible { get; set; }
        public bool MaskMode { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// When a statistics control exists, it is shown or hidden together with the text box.
        /// </summary>
        protected override void SetControlVisibility()
        {
            if (InnerCtl.StatisticsControl == null)
            {
                base.SetControlVisibility();
            }
            else
            {
                FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl, InnerCtl.StatisticsControl);
            }
        }

        /// <summary>
        /// The raw text is the current value, with no trimming or conversion.
        /// </summary>
        protected internal override object FieldCurrentValue => InnerCtl.Text;

        protected override void DisplayValue(object a_oValue)
        {
            // Without a data source path, the text box keeps whatever text it already has.
            if (string.IsNullOrEmpty(DataSource?.DataSource))
            {
                return;
            }

            InnerCtl.Text = a_oValue != null ? a_oValue.ToString() : string.Empty;
        }

        /// <summary>
        /// Exposes the base definition as a DataBoundControlDefinition so that
        /// InitializeInnerControl can read its bound field.
        /// </summary>
        public new DataBoundControlDefinition Definition => base.Definition;

        protected override void InitializeInnerControl()
        {
            // Uses the bound field's text length, or 50 when there is no bound field or it is not
            // a text field.
            long maxLength = (Definition.BoundField?.Type as IFieldTypeText)?.Length ?? 50;

            // A configured limit above zero wins. Otherwise a field length of 200 gives 200, and
            // any length of int.MaxValue or more is capped at int.MaxValue - 1.
            InnerCtl.MaxLength = MaxLenghtLimitation > 0
                ? MaxLenghtLimitation
                : maxLength < int.MaxValue ? (int)maxLength : int.MaxValue - 1;

            // Masked mode always uses one row and ignores NumberOfLines. Autocomplete is switched
            // off on the inner control.
            if (MaskMode)
            {
                InnerCtl.TextMode = TextBoxMode.Password;
                m_wcInnerControl.Attributes.Add("autocomplete", "off");
                InnerCtl.Rows = 1;
            }
            else
            {
                // Only more than one line turns on multi-line mode and wrapping.
                InnerCtl.TextMode = NumberOfLines > 1 ? TextBoxMode.MultiLine : TextBoxMode.SingleLine;
                InnerCtl.Wrap = NumberOfLines > 1;
                InnerCtl.Rows = NumberOfLines;
            }

            InnerCtl.IsSignsNumberVisible = IsSignsNumberVisible;
        }

        protected override bool IsContentEmpty()
        {
            return string.IsNullOrEmpty((string)Value);
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // The base checks run first, and a length error is added to theirs rather than
            // replacing them.
            bool lResult = base.ValidateControl(a_controlValidationCtx);

            if (MaxLenghtLimitation > 0)
            {
                // With a limit of 10, a 12-character text adds a formatted error and fails
                // validation.
                if (FieldCurrentValue is string currentText && currentText.Length > MaxLenghtLimitation)
                {
                    a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, string.Format(FormsWeb.TextEnteredExceedsMaximumLength, MaxLenghtLimitation), true));
                    lResult = false;
                }
            }

            return lResult;
        }

        protected override void SetControlsReadOnly()
        {
            base.SetControlsReadOnly();
            // The character count is hidden while the control is read-only.
            InnerCtl.IsSignsNumberVisible = false;
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord record = base.GetCtlTreeRecord(a_referencedPaths);
            // Adds this control's length, line and masking settings to the control-tree record.
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, System.Func<object>>
            {
                { nameof(MaxLenghtLimitation), () => MaxLenghtLimitation},
                { nameof(NumberOfLines), () => NumberOfLines},
                { nameof(IsSignsNumberVisible), () => IsSignsNumberVisible},
                { nameof(MaskMode), () => MaskMode }
            });

            return record;
        }

        #endregion Methods
    }
}
