/*
 * Edits an integer field through a Kendo numeric box. The accepted integer width comes from the
 * bound schema field's CLR type name (Byte, Int16, Int32 or Int64), defaulting to Int32. On save,
 * the typed text is cleaned, passed through any related controls that name this box, and converted
 * to the field's type. Format and overflow failures become field validation errors that quote the
 * type's limits. On load, related controls transform the value before it is displayed, and after
 * base validation an optional sign rule can reject the value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Properties;
using RentaRel.BusinessPlatform.Forms.Web.Security;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Application.Contracts;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(IntTextBoxDefinition))]
    public class WebIntTextBox : WebTextBox<KendoDecimalControl>, IIntTextBox
    {
        #region Properties

        public bool ShowSpinners { get; set; }
        public List<AdditionalFieldValidator> AddValidations { get; set; }

        /// <summary>
        /// Keyed by type name, each entry holds the maximum digit count, then the minimum and
        /// maximum value, and the table is built once on first access. Only these four names have
        /// entries.
        /// </summary>
        public static Lazy<Dictionary<string, Tuple<int, long, long>>> IntTypeProperties = new Lazy<Dictionary<string, Tuple<int, long, long>>>(InitTypeProperties);

        #endregion


        public new IntTextBoxDefinition Definition
        {
            get { return (IntTextBoxDefinition) base.Definition; }
        }

        private IFieldSpec AssociatedProperty
        {
            // Bound on first use to the field its data source names in the record's data structure.
            get { return Definition.BoundField ?? (Definition.BoundField = DataAccess.GetAssociatedSchemaObject<IFieldSpec>(this, ParentContainer)); }
        }

        /// <summary>
        /// Precyzuje typ int'a:
        /// Byte, Int16, Int32, Int64
        /// </summary>
        public string IntType
        {
            // Falls back to Int32 when there is no bound field or no field type.
            get { return AssociatedProperty?.Type?.ClrTypeName ?? "Int32"; }
        }

        /// <summary>
        /// Określa wymogi zakresu liczb w pozytywny (> 0) lub negatywny (< 0), lub bez ograniczeń
        /// </summary>
        public NumberRangeLimitation RangeLimitation { get; set; }

        #region constructors

        public WebIntTextBox(IntTextBoxDefinition a_boFieldTextBoxInt) : base(a_boFieldTextBoxInt)
        {
            AddValidations = a_boFieldTextBoxInt.AddValidations;
            RangeLimitation = a_boFieldTextBoxInt.RangeLimitation;
            ShowSpinners = a_boFieldTextBoxInt.ShowSpinners;
        }
        #endregion
        #region protected - inherited
        protected internal override object FieldCurrentValue
        {
            get
            {
                // Empty text means no value rather than zero.
                if (String.IsNullOrEmpty(InnerCtl.Text))
                    return null;
                try
                {
                    // Spaces and underscores are removed, so "1 234_" becomes "1234".
                    var value = InnerCtl.Text.Replace(" ", String.Empty);
                    value = value.Replace("_", String.Empty);

                    // Each related control whose RelatedTextBoxControlName equals this box's Name
                    // transforms the text in turn, and each one receives the previous one's
                    // result.
                    foreach (var parent in Form.FormControls.OfType<IWebContainRelatedControl>().Where(x => x.RelatedTextBoxControlName == Name))
                    {
                        value = parent.RelatedControlActionOnSave<int>(value).ToString();
                    }

                    // Conversion uses the bound field's CLR type, so the range is enforced by that
                    // type: "300" overflows for Byte.
                    return Convert.ChangeType(value, AssociatedProperty.Type.ClrType);
                }
                catch (FormatException)
                {
                    throw new FieldValidationException(Localization.InvalidValue, InnerCtl.ClientID);
                }
                catch (OverflowException)
                {
                    // On overflow, input starting with "-" reports the type's minimum and anything
                    // else reports its maximum. For example, "40000" on an Int16 field quotes
                    // 32767.
                    if (InnerCtl.Text.StartsWith("-"))
                        throw new FieldValidationException(
                            String.Format(Localization.ValueTooSmallMinimumAcceptableValueIs0, IntTypeProperties.Value[IntType].Item2), InnerCtl.ClientID);
                    throw new FieldValidationException(
                        String.Format(Localization.ValueTooLargeMaximumAcceptableValueIs0,
                            IntTypeProperties.Value[IntType].Item3), InnerCtl.ClientID);
                }
            }
        }

        protected override void DisplayValue(object a_oValue)
        {
            // This mirrors the save path: related controls rewrite the stored value before it is
            // shown, and a null value displays as empty text.
            foreach (var parent in Form.FormControls.OfType<IWebContainRelatedControl>().Where(x => x.RelatedTextBoxControlName == Name))
            {
                a_oValue = parent.RelatedControlActionOnLoad<int>(a_oValue);
            }
            InnerCtl.Text = a_oValue != null ? a_oValue.ToString() : null;

        }

        protected override void InitializeInnerControl()
        {
            // No decimal places are allowed, and MaxScale caps the digit count from the type
            // table, for example 10 for Int32, whose maximum is 2147483647.
            InnerCtl.KendoFormat = "#";
            InnerCtl.DecimalPrecision = 0;
            InnerCtl.MaxDecimalPrecision = 0;
            InnerCtl.MaxScale = IntTypeProperties.Value[IntType].Item1;
            InnerCtl.ShowSpinners = ShowSpinners;
        }

        protected override bool IsContentEmpty()
        {
            // Content counts as empty only when there is no value.
            return Value == null;
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            var result = base.ValidateControl(a_controlValidationCtx);

            // Sign checks are skipped when there is no limitation, no value, or the context is
            // CheckThatCanBeEmqpty; in those cases the base result is returned unchanged.
            if (RangeLimitation == NumberRangeLimitation.None || Value == null ||
                a_controlValidationCtx.RvtValidation == RequiedValidationType.CheckThatCanBeEmqpty)
                return result;
            
            long valueAsI;
            
            // Only long, int, short and byte are widened to long; any other type throws.
            if (Value is long)
                valueAsI = (long) Value;
            else if (Value is int)
                valueAsI = (int) Value;
            else if (Value is short)
                valueAsI = (short) Value;
            else if (Value is byte)
                valueAsI = (byte) Value;
            else
                throw new FormControlException(Resources.Lang.FormsWeb.TypDanychNieWspierany, this);

            // Negative rejects zero and every value above it.
            if (valueAsI >= 0 && RangeLimitation == NumberRangeLimitation.Negative)
            {
                a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, Localization.InvalidValueFieldAcceptsOnlyNegativeValues, true));
                return false;
            }

            // NegativeNotIncludingZero rejects only values above zero, so zero passes.
            if (valueAsI > 0 && RangeLimitation == NumberRangeLimitation.NegativeNotIncludingZero)
            {
                a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, Localization.InvalidValueFieldAcceptsOnlyNegativeValuesOr0, true));
                return false;
            }


        // Positve rejects zero and every value below it.
        if (valueAsI <= 0 && RangeLimitation == NumberRangeLimitation.Positve)
        {
                a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, Localization.InvalidValueFieldAcceptsOnlyPositiveValues, true));
                return false;
            }
            

            // PositveNotIncludingZero rejects only values below zero, so zero passes.
            if (valueAsI < 0 && RangeLimitation == NumberRangeLimitation.PositveNotIncludingZero)
            {
                a_controlValidationCtx.LValidationErrors.Add(new ControlError(this, Localization.InvalidValueFieldAcceptsOnlyPositiveValuesOr0, true));
                return false;
            }

            // When every sign check passes, the base validation result decides.
            return result;
        }

        #endregion

        private static Dictionary<string, Tuple<int/*max digit count*/, long/*min value*/, long/*max value*/>>
            InitTypeProperties()
        {
            return new Dictionary<string, Tuple<int, long, long>>()
            {
                {"Byte", new Tuple<int, long, long>(3, Byte.MinValue, Byte.MaxValue)},
                {"Int16", new Tuple<int, long, long>(5, Int16.MinValue, Int16.MaxValue)},
                {"Int32", new Tuple<int, long, long>(10, Int32.MinValue, Int32.MaxValue)},
                {"Int64", new Tuple<int, long, long>(19, Int64.MinValue, Int64.MaxValue)}
            };
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord res = base.GetCtlTreeRecord(a_referencedPaths);

            // The range limitation is recorded by its enum name.
            FillCtlTree(res, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                {"RangeLimitation", () => RangeLimitation.ToString()},
            });

            return res;
        }
        
    }
}
