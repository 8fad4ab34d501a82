/*
 * Shows the result of a formula in a read-only text box. Its own data-source value is ignored,
 * because DisplayValue does nothing. SetValue evaluates Formula, keeps the raw result in
 * ComputedFormula (also the FieldCurrentValue), and formats it according to TextBoxType and
 * Precision, with optional HTML encoding. When a Format formula is set, that formula's result is
 * shown instead. SetValue runs at page PreRenderComplete. On a postback save, it also runs after
 * the form's DataSettingCompleted, so the formula sees the newly set data before
 * Form.SetValueOnControl is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(FormulaTextBoxDefinition))]
    public class WebFormulaControl : DataBoundControl, IFormulaControl, IStyleProvider
    {
        /// <summary>
        /// Set on the first save that gets deferred, so the next SaveOnPostback call goes to the
        /// base save.
        /// </summary>
        private bool m_shouldSave;

        public WebControl InnerControl { get; private set; }
        public int Precision { get; set; }

        /// <inheritdoc />
        public INode Formula { get; set; }

        /// <inheritdoc />
        public INode Format { get; set; }

        public int NumberOfLines { get; set; }
        public virtual TextBoxType TextBoxType { get; set; }

        /// <summary>Dodatkowe walidacje kontrolki</summary>
        public List<AdditionalFieldValidator> AddValidations { get; set; }

        /// <summary>
        /// Wartość aktualnie wyświetlana na kontrolce
        /// </summary>
        public object ComputedFormula { get; private set; }

        /// <inheritdoc />
        public bool HTMLEncode { get; set; }

        /// <inheritdoc />
        public string DestinationType { get; set; }

        public WebFormulaControl(FormulaTextBoxDefinition boFieldTextBoxFormula)
            : base(boFieldTextBoxFormula)
        {
            AddValidations = boFieldTextBoxFormula.AddValidations;
            HTMLEncode = boFieldTextBoxFormula.HTMLEncode;
            // Zero or negative precision falls back to two decimal places.
            Precision = boFieldTextBoxFormula.Precision > 0 ? boFieldTextBoxFormula.Precision : 2;
            Formula = boFieldTextBoxFormula.Formula;
            NumberOfLines = boFieldTextBoxFormula.NumberOfLines;
            TextBoxType = boFieldTextBoxFormula.TextBoxType;
            DestinationType = boFieldTextBoxFormula.DestinationType;
            Format = boFieldTextBoxFormula.Format;
        }

        /// <inheritdoc />
        protected override void Accept(IControlVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <inheritdoc />
        public override string ValidClientId => InnerControl.ClientID;

        /// <inheritdoc />
        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerControl);
        }

        /// <inheritdoc />
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <inheritdoc />
        public override void Page_PreRenderComplete(object sender, EventArgs e)
        {
            base.Page_PreRenderComplete(sender, e);

            // Recomputes the displayed value on every request; the inner box keeps no view state.
            SetValue();

            if (!DynamicValue.IsNullOrEmptyOrDefault(Description))
            {
                InnerControl.ToolTip = Description.GetValue(this);
            }
        }

        /// <inheritdoc />
        protected override void CorrectStyles()
        {
            // The configured styles are corrected as a form group and moved to the inner box,
            // while the outer control keeps only the container class.
            CssClass = DynamicValue.GetValueOrDefault(Styles, this, string.Empty);

            StylesHelper.CorrectControlStyle(this, StylesHelper.DefaultClasses.FORM_GROUP);
            InnerControl.CssClass = CssClass;
            CssClass = StylesHelper.GetStyleFor(StylesHelper.DefaultClasses.CONTAINER_CORECT_FIELD);
        }

        /// <inheritdoc />
        protected override void InitializeInnerControl()
        {
            KendoComplexTextBoxControl innerCtl = new KendoComplexTextBoxControl();
            InnerControl = innerCtl;

            // NumberOfLines of 0 or 1 gives a single-line box; 3 gives a multi-line box with three
            // rows.
            if (NumberOfLines > 1)
            {
                innerCtl.TextMode = TextBoxMode.MultiLine;
                innerCtl.Rows = NumberOfLines;
            }

            // The box is always read-only, and with view state off its text comes only from
            // SetValue.
            innerCtl.ReadOnly = true;
            innerCtl.EnableViewState = false;
            innerCtl.WithoutName = true;
            InnerControl.Width = new Unit(100, UnitType.Percentage);
            Controls.Add(InnerControl);
        }

        protected internal override void SaveOnPostback()
        {
            // When ShouldBeSaved is true, the first call only subscribes to DataSettingCompleted
            // and saves nothing; calls when saving is not needed, or after the flag is set, use
            // the base save.
            if (!m_shouldSave && ShouldBeSaved())
            {
                m_shouldSave = true;
                Form.DataSettingCompleted += FormOnDataSettingCompleted;
            }
            else
            {
                base.SaveOnPostback();
            }
        }

        private void FormOnDataSettingCompleted(object sender, DataValidatedEventArgs dataValidatedEventArgs)
        {
            // Unsubscribes first so the handler runs once per deferral.
            Form.DataSettingCompleted -= FormOnDataSettingCompleted;

            SetValue();
            // SetValue runs first, so the freshly computed result is in place when
            // Form.SetValueOnControl runs.
            Form.SetValueOnControl(this);
        }

        /// <inheritdoc />
        protected override void DisplayValue(object value)
        {
        }

        /// <inheritdoc />
        protected internal override object FieldCurrentValue => ComputedFormula;

        /// <inheritdoc />
        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // The lambda passes whether no formula is configured.
            return this.TryValidateControl(a_controlValidationCtx, () =>
            {
                return Formula == null;
            });
        }


        #region IStyleProvider Members

        /// <inheritdoc />
        public void SetStyle(string style)
        {
            InnerControl.CssClass = style;
        }

        /// <inheritdoc />
        public void SetStateDependentStyle(ControlState state) { }
        #endregion

        /// <summary>
        /// Dodaje wartość do kontrolki
        /// </summary>
        private void SetValue()
        {
            // Without a formula, neither the text nor ComputedFormula changes.
            if (Formula == null)
            {
                return;
            }

            Framework.Formula.ReturnType.IReturnedType clientVal = Formula.CalculateValue(Configuration);
            // Reset first so a null result clears the previous value instead of keeping it.
            ComputedFormula = null;
            if (clientVal != null && !clientVal.IsNull())
            {
                ComputedFormula = clientVal.Value;
            }

            string computedAsString;
            switch (TextBoxType)
            {
                case TextBoxType.DECIMAL:
                    // Requires ComputedFormula to be a boxed decimal. For example, 1234.5 with
                    // Precision 2 gives "1,234.50", with separators taken from the current
                    // culture.
                    computedAsString = ComputedFormula != null ? ((decimal)ComputedFormula).ToString($"N{Precision}") : string.Empty;
                    break;
                case TextBoxType.DATE:
                    // The value is parsed from its string form with the current culture and
                    // written as year-month-day with the invariant culture.
                    computedAsString = ComputedFormula != null ? DateTime.Parse(ComputedFormula.ToString()).ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo) : string.Empty;
                    break;
                default:
                    computedAsString = ComputedFormula?.ToString() ?? string.Empty;
                    break;
            }

            // Encoding applies only to the TextBoxType-formatted text, not to a Format result.
            if (HTMLEncode)
            {
                computedAsString = HttpUtility.HtmlEncode(computedAsString);
            }

            // Stored in the configuration before Format is evaluated on the next line.
            Configuration.SetData("CurrentControl", this);

            (InnerControl as ITextControl).Text = Format != null ? Format.CalculateValue(Configuration)?.Value?.ToString() : computedAsString;
        }

        /// <summary>
        /// Generuje drzewko kontrolek
        /// </summary>
        /// <param name="a_referencedPaths">lista referencji do data row</param>
        /// <returns>rekord danych drzewka kontrolek</returns>
        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var resultRecord = base.GetCtlTreeRecord(a_referencedPaths);

            // Adds four settings to the tree record; TextBoxType goes in as its name.
            FillCtlTree(resultRecord, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(NumberOfLines), () => NumberOfLines },
                { nameof(TextBoxType), () => TextBoxType.ToString() },
                { nameof(Precision), () => Precision },
                { nameof(HTMLEncode), () => HTMLEncode }
            });

            return resultRecord;
        }
    }
}
