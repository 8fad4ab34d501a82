/*
 * A Kendo decimal text box for forms that takes its precision and scale from the bound field's
 * schema type, or from the value shown when both are zero. On load, DisplayValue passes the value
 * through related controls and checks it against precision and scale, or adapts the widget to it.
 * On save, FieldCurrentValue parses the culture-formatted text and lets related controls transform
 * it. ValidateControl checks digit counts through DecimalInfo and then the sign rule. DecimalInfo
 * counts significant digits from the raw bits of a decimal.
 */
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Localization;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Forms.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using VTS2.Profiles.VBP.Base;
using VTS2.Profiles.VBP.Data;
using VTS2.Base.Data;
using VTS2.Base.DataProcessing;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(DecimalTextBoxDefinition))]
    public class WebDecimalTextBox : WebTextBox<KendoDecimalControl>, IDecimalTextBox
    {
        /// <summary>
        /// Cached schema precision and scale, filled lazily by Precision and Scale.
        /// AdjustInnerCtlToValue overwrites them, so later reads return the adapted values.
        /// </summary>
        private int? _originalPrecision;
        private int? _originalScale;

        public KendoFormats Format { get; set; }
        public string CustomFormat { get; set; }
        public bool ShowSpinners { get; set; }
        public List<AdditionalFieldValidator> AddValidations { get; set; }

        public new DecimalTextBoxDefinition Definition
        {
            get { return (DecimalTextBoxDefinition)base.Definition; }
        }

        // Bound on first use to the field its data source names in the record's data structure.
        private IFieldSpec BoundField => Definition.BoundField ?? (Definition.BoundField = DataAccess.GetAssociatedSchemaObject<IFieldSpec>(this, ParentContainer));

        /// <summary>
        /// Total number of digits. A 4-byte integer field gives 9 and an 8-byte one gives 18. Any
        /// other integer length leaves the cache empty, returns 0 and is looked up again on the
        /// next read. Any non-integer type is read as IFieldTypeDecimal.
        /// </summary>
        public int Precision
        {
            get
            {
                if (_originalPrecision.HasValue) return _originalPrecision.Value;
                var fieldSpec = BoundField;
                if (fieldSpec.Type is IFieldTypeInt fieldTypeInt)
                {
                    if (fieldTypeInt.ByteLength == 4)
                    {
                        _originalPrecision = 9;
                    }
                    if (fieldTypeInt.ByteLength == 8)
                    {
                        _originalPrecision = 18;
                    }
                }
                else
                {
                    _originalPrecision = ((IFieldTypeDecimal)fieldSpec.Type)
                        .Precision;
                }
                return _originalPrecision.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Reads the cached scale if it is set; otherwise it goes through Scale, which fills the
        /// cache.
        /// </summary>
        public int OriginalScale => _originalScale ?? Scale;

        /// <summary>
        /// Number of fractional digits: 0 for integer fields, otherwise the decimal type's scale.
        /// The value is cached after the first read.
        /// </summary>
        public virtual int Scale
        {
            get
            {
                if (!_originalScale.HasValue)
                {
                    var fieldSpec = BoundField;
                    if (fieldSpec.Type is IFieldTypeInt)
                    {
                        _originalScale = 0;
                    }
                    else
                    {
                        _originalScale = ((IFieldTypeDecimal)fieldSpec.Type)
                        .Scale;
                    }
                }
                return _originalScale.Value;
            }
        }

        public NumberRangeLimitation RangeLimitation { get; set; }

        #region Konstruktor

        /// <summary>
        /// Copies the display, validation and range settings from the definition once, at
        /// construction.
        /// </summary>
        public WebDecimalTextBox(DecimalTextBoxDefinition a_boFieldTextBoxDecimal) : base(a_boFieldTextBoxDecimal)
        {
            AddValidations = a_boFieldTextBoxDecimal.AddValidations;
            RangeLimitation = a_boFieldTextBoxDecimal.RangeLimitation;
            ShowSpinners = a_boFieldTextBoxDecimal.ShowSpinners;
            Format = a_boFieldTextBoxDecimal.Format;
            CustomFormat = a_boFieldTextBoxDecimal.CustomFormat;
        }

        #endregion

        #region Metody

        /// <summary>
        /// Text that is empty or made only of spaces gives null. Spaces are stripped before
        /// parsing, so space group separators such as "1 234,5" parse under the current UI culture.
        /// </summary>
        protected internal override object FieldCurrentValue
        {
            get
            {
                if (string.IsNullOrEmpty(InnerCtl.Text) || string.IsNullOrEmpty(InnerCtl.Text.Replace(" ", string.Empty)))
                {
                    return null;
                }
                try
                {    //pobranie obiektu, aby odczytać typ atrybutu i odpowiednio przekonwertować wartość
                    var value = DataAccess.GetDescendant<object>(this, DataAccess.GetDataSourceRelativeToContext(this, DataSource, ParentContainer), ParentContainer);
                    // Every form control that names this box as its related text box, and sits in
                    // the same sub-form (or, like this box, in none), rewrites the parsed value in
                    // turn.
                    var v = decimal.Parse(InnerCtl.Text.Replace(" ", string.Empty), CultureInfo.CurrentUICulture.NumberFormat);
                    foreach (var ctrl in Form.FormControls.Where(x => (x is IWebContainRelatedControl) && (x as IWebContainRelatedControl).RelatedTextBoxControlName == Name && ((x.ParentSubForm == null && ParentSubForm == null) || ((x.ParentSubForm != null && ParentSubForm != null) && x.ParentSubForm.UniqueID == ParentSubForm.UniqueID))))
                    {
                        v = (decimal)(ctrl as IWebContainRelatedControl).RelatedControlActionOnSave<decimal>(v);
                    }
                    // The bound object's runtime type decides the result: a decimal keeps the
                    // fraction, and any other type gets an int cast that drops it (7.9 becomes 7).
                    if (value != null)
                    {
                        var type = value.GetType();
                        if (type == typeof(decimal))
                        {
                            return v;
                        }
                        else
                        {
                            return (int)v;
                        }
                    }
                    else
                    {
                        return v;
                    }
                }
                catch (FormatException)
                {
                    throw new FieldValidationException(Localization.InvalidValue, m_wcInnerControl.ClientID);
                }
                catch (OverflowException)
                {
                    if (InnerCtl.Text.StartsWith("-"))
                    {
                        throw new FieldValidationException(string.Format(Localization.ValueTooSmallMinimumAcceptableValueIs0, decimal.MinValue), m_wcInnerControl.ClientID);
                    }
                    else
                    {
                        throw new FieldValidationException(string.Format(Localization.ValueTooLargeMaximumAcceptableValueIs0, decimal.MaxValue), m_wcInnerControl.ClientID);
                    }
                }
            }
        }

        /// <summary>
        /// Related controls transform the stored value first. The value is then written with no
        /// group separators and without trailing fractional zeros. It is checked before it is put
        /// into the control, so a mismatch throws before any text is shown.
        /// </summary>
        protected override void DisplayValue(object value)
        {
            foreach (var ctrl in Form.FormControls.Where(x => (x is IWebContainRelatedControl) && (x as IWebContainRelatedControl).RelatedTextBoxControlName == Name && ((x.ParentSubForm == null && ParentSubForm == null) || ((x.ParentSubForm != null && ParentSubForm != null) && x.ParentSubForm.UniqueID == ParentSubForm.UniqueID))))
            {
                value = (ctrl as IWebContainRelatedControl).RelatedControlActionOnLoad<decimal>(value);
            }
            string stringValue;

            stringValue = value != null ? ((decimal)value).ToString("0.#########################", CultureInfo.CurrentUICulture) : null;

            ValidatePrecisionAndScale(stringValue);

            InnerCtl.Text = stringValue;

        }

        /// <summary>
        /// The widget gets Scale fractional digits and Precision - Scale integer digits; for
        /// example, precision 10 and scale 2 allow 8 integer digits. It is called again whenever
        /// AdjustInnerCtlToValue changes the cached sizes.
        /// </summary>
        protected override void InitializeInnerControl()
        {
            InnerCtl.KendoFormat = GetKendoFormat();
            InnerCtl.DecimalPrecision = Scale;
            InnerCtl.MaxDecimalPrecision = Scale;
            InnerCtl.MaxScale = Precision - Scale;
            InnerCtl.Precision = Precision;
            InnerCtl.ShowSpinners = ShowSpinners;
        }

        /// <summary>
        /// Builtin formats come from the predefined mapping and CustomFormat is passed through. The
        /// default, and any other enum value, is "n" plus the scale, for example "n2".
        /// </summary>
        private string GetKendoFormat()
        {
            switch (Format)
            {
                case KendoFormats.Builtin:
                    return FormsPredefined.KendoFormatMappings[Format];
                case KendoFormats.CustomFormat:
                    return CustomFormat;
                case KendoFormats.DefaultFormat:
                    return $"n{Scale}";
            }
            return $"n{Scale}";
        }

        protected override bool IsContentEmpty()
        {
            return Value == null;
        }

        #region Validation

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // The digit check is skipped only when the data source target is a BaseSchemaObjectF
            // without an AEdmxField annotation and both precision and scale are 0.
            var vbpType = (Definition.DataSource?.Resolver?.Target) as BaseSchemaObjectF;
            var isVbpTypeMapping = vbpType?.GetAnnotation<AEdmxField>() != null;

            if (FieldCurrentValue != null)
            {
                // walidacja wartości z uwzględnieniem skali
                if (vbpType == null || isVbpTypeMapping || Precision != 0 || Scale != 0)
                {
                    // With precision 5 and scale 2, 1234.5 has 4 integer digits, more than the 3
                    // allowed, so it fails. Trailing zeros do not count, so 1.50 has an effective
                    // scale of 1.
                    var decimalInfo = new DecimalInfo(Convert.ToDecimal(FieldCurrentValue));

                    if (decimalInfo.EffectivePrecision - decimalInfo.EffectiveScale > Precision - OriginalScale
                        || decimalInfo.EffectiveScale > OriginalScale)
                    {
                        // Builds the largest allowed value as digits for the message, for example
                        // "999.99" for precision 5 and scale 2.
                        decimal.TryParse(new string('9', Precision - Scale) + "." + new string('9', Scale), NumberStyles.Number, CultureInfo.InvariantCulture, out var maxValue);
                        a_controlValidationCtx.LValidationErrors.Add(
                            new Validation.ControlError(this,
                            string.Format(Resources.Lang.FormsWeb.KontrolkaMaNieprawidlowaWartoscScala0Precyzja1WartoscMaksymalna2, Scale, Precision, maxValue), true));

                        return false;
                    }
                }

            }

            var validationResult = base.ValidateControl(a_controlValidationCtx);
            // The sign rule is skipped when there is no limitation, no value, or a pass that
            // checks only required fields. The base result is then returned unchanged.
            if (RangeLimitation == NumberRangeLimitation.NoLimitation || Value == null || a_controlValidationCtx.RvtValidation == RequiedValidationType.OnlyRequiredField)
                return validationResult;

            var val = (decimal)Value;

            // Zero is rejected by the two strict modes and accepted by the two "or 0" modes.
            if (val >= 0 && RangeLimitation == NumberRangeLimitation.OnlyNegativeNumbers)
            {
                a_controlValidationCtx.LValidationErrors.Add(new Validation.ControlError(this, Localization.InvalidValueFieldAcceptsOnlyNegativeValues, true));
                return false;
            }
            if (val > 0 && RangeLimitation == NumberRangeLimitation.OnlyNegativeNumberOr0)
            {
                a_controlValidationCtx.LValidationErrors.Add(new Validation.ControlError(this, Localization.InvalidValueFieldAcceptsOnlyNegativeValuesOr0, true));
                return false;
            }
            if (val <= 0 && RangeLimitation == NumberRangeLimitation.OnlyPositiveNumbers)
            {
                a_controlValidationCtx.LValidationErrors.Add(new Validation.ControlError(this, Localization.InvalidValueFieldAcceptsOnlyPositiveValues, true));
                return false;
            }
            if (val < 0 && RangeLimitation == NumberRangeLimitation.OnlyPositiveNumberOr0)
            {
                a_controlValidationCtx.LValidationErrors.Add(new Validation.ControlError(this, Localization.InvalidValueFieldAcceptsOnlyPositiveValuesOr0, true));
                return false;
            }
            return validationResult;
        }

        /// <summary>
        /// After any minus is removed, the text is split on the culture's decimal separator. Only
        /// text with a fractional part gives two pieces, so whole numbers are never checked here.
        /// If precision and scale are both 0 the control adapts to the value; otherwise a mismatch
        /// throws.
        /// </summary>
        protected void ValidatePrecisionAndScale(string text)
        {
            if (text == null)
                return;

            if (text.StartsWith("-"))
            {
                text = text.Substring(1);
            }

            var split = text.Split(new string[] { CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator }, StringSplitOptions.None);

            if (split.Length == 2)
            {
                if (Precision == 0 && Scale == 0)
                {
                    AdjustInnerCtlToValue(split[0], split[1]);
                }
                else if (ValidateCondition(split[0], split[1]))
                {
                    throw new FormControlException(string.Format(Resources.Lang.FormsWeb.MaksymalnaIloscZnakowIIloscZnakowPoPrzecinkuPola0NieZgadzaSieZWartosciaWBazie, Name), this);
                }
            }
        }

        /// <summary>
        /// True when either part has too many digits; for example, precision 5 and scale 2 with
        /// "1234" and "5" gives 4 &gt; 3.
        /// </summary>
        protected virtual bool ValidateCondition(string integer, string @decimal)
        {
            return integer.Length > Precision - Scale || @decimal.Length > Scale;
        }

        /// <summary>
        /// Sizes the control to the shown value, capped at 38 total and 37 fractional digits. For
        /// example, "12" and "345" give precision 5 and scale 3.
        /// </summary>
        private void AdjustInnerCtlToValue(string integer, string @decimal)
        {
            _originalPrecision = Math.Min(integer.Length + @decimal.Length, 38);
            _originalScale = Math.Min(@decimal.Length, 37);

            InitializeInnerControl();
        }
        #endregion
        /// <summary>
        /// Adds the sign rule, format kind and custom format to the base control-tree record as
        /// deferred string producers.
        /// </summary>
        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord baseRecord = base.GetCtlTreeRecord(a_referencedPaths);
            FillCtlTree(
                baseRecord,
                a_referencedPaths,
                new Dictionary<string, Func<object>>()
                {
                    {
                        "RangeLimitation",
                        () => RangeLimitation.ToString()
                    },
                    {
                        "Format",
                        () => Format.ToString()
                    },
                    {
                        "CustomFormat",
                        () => CustomFormat
                    }
                }
            );
            return baseRecord;
        }
        #endregion
    }
    /// <summary>
    /// Reads size information straight from a decimal's internal representation. Precision and
    /// Scale describe the value as stored. The effective values leave out trailing fractional
    /// zeros.
    /// </summary>
    internal class DecimalInfo
    {
        public int Scale { get; }
        public int Precision { get; }
        public int EffectiveScale { get; }
        public int EffectivePrecision { get; }

        public DecimalInfo(decimal decimalValue)
        {
            var bits = decimal.GetBits(decimalValue);

            // Rebuilds the unsigned 96-bit integer mantissa from its three 32-bit parts, without
            // the sign or scale.
            decimal value = (decimal)(uint)bits[2] * 4294967296 * 4294967296 + (decimal)(uint)bits[1] * 4294967296 + (uint)bits[0];

            // The scale, the power of ten the mantissa is divided by, is kept in bits 16 and up of
            // the flags word.
            uint decimalScale = (((uint)bits[3]) >> 16) & 0x1F;
            uint decimalPrecision = 0;

            if (decimalValue != 0)
            {
                // Counts the mantissa's digits by dividing by ten until it drops below 1; for
                // example, 12345 gives 5.
                for (decimal temp = value; temp >= 1; temp /= 10)
                {
                    decimalPrecision++;
                }
            }
            else
            {
                // For zero, the count is one leading digit plus the scale, so 0.00 gives 3.
                decimalPrecision = decimalScale + 1;
            }

            uint effectiveScale = 0;

            // Counts trailing zeros in the mantissa, but no more than the scale. For 1.2300
            // (mantissa 12300, scale 4) that is 2. For zero every fractional digit counts, which
            // leaves one effective digit and an effective scale of 0.
            for (decimal tempValue = value; tempValue % 10 == 0 && effectiveScale < decimalScale; effectiveScale++, tempValue /= 10) ;

            Scale = (int)decimalScale;
            Precision = (int)decimalPrecision;
            // For 1.2300 this gives an effective precision of 3 and an effective scale of 2, the
            // same as 1.23.
            EffectivePrecision = (int)(decimalPrecision - effectiveScale);
            EffectiveScale = (int)(decimalScale - effectiveScale);
        }
    }
}
