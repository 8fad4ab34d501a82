/*
 * Masked text box control that takes its validation name, extra validators and length tolerance
 * from its definition. On initialisation the validation name selects a mask, and optionally a
 * pattern, from the form's validator tables. Validation checks non-empty values against the same
 * name before the base checks run. The current value strips dashes, spaces and underscores, so
 * mask separators and placeholders are not kept.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinitionAttribute( typeof( MaskedTextBoxDefinition ) )]
    public class WebMaskedTextBox : WebTextBox<Common.Web.Controls.WebControls.KendoWrappers.KendoMaskedControl>,
        IMaskedTextBox
    {
        protected internal override object FieldCurrentValue
        {
            get
            {
                // For example, the text "12-34 5_" yields "12345"; empty text gives an empty
                // string rather than null.
                if ( !string.IsNullOrEmpty( InnerCtl.Text ) )
                    return InnerCtl.Text.Replace( "-", "" ).Replace( " ", "" ).Replace( "_", "" );
                return string.Empty;
            }
        }

        public string Validation { get; set; }

        public List<AdditionalFieldValidator> AddValidations { get; set; }

        public bool AllowShorter { get; set; }

        public WebMaskedTextBox( MaskedTextBoxDefinition a_boSpecialFieldTextBox )
            : base(
                a_boSpecialFieldTextBox )
        {
            AddValidations = a_boSpecialFieldTextBox.AddValidations;
            AllowShorter = a_boSpecialFieldTextBox.AllowShorter;
            Validation = a_boSpecialFieldTextBox.Validation;
        }

        protected override bool IsContentEmpty()
        {
            // Null and empty strings both count as empty content.
            return string.IsNullOrEmpty( (string)Value );
        }

        protected override void InitializeInnerControl()
        {
            SetPatternAndMask();
        }

        protected override void DisplayValue( object a_oValue )
        {
            string l_strDisplay = ( a_oValue != null ) ? a_oValue.ToString() : string.Empty;

            InnerCtl.Text = l_strDisplay;
        }

        protected internal override bool ValidateControl( ControlValidationCtx a_controlValidationCtx )
        {
            // Format checks run for any non-empty value; base validation always runs afterwards.
            if (!string.IsNullOrEmpty(Value as string))
            {
                Form.Validator.ValidateFieldValue(this, Validation, Value, AllowShorter);
            }
            
            return base.ValidateControl( a_controlValidationCtx );
        }

        private void SetPatternAndMask()
        {
            string l_oMask;
            // An unknown validation name stops initialisation with a FormControlException that
            // carries this control; a missing pattern, by contrast, is tolerated below.
            if ( !Form.Validator.Masks.TryGetValue( Validation, out l_oMask ) )
                throw new FormControlException(
                    string.Format( FormsWeb.MaskaONazwie0NieZostalaZnaleziona, Validation ),
                    this );

            if ( Validation == "IDENTITY" )
            {
                // For the IDENTITY validation, the mask character Z is bound to a letters-only
                // rule; JRaw keeps the regex literal unquoted when it is serialised to JSON.
                InnerCtl.Rules = new Dictionary<string, object>() { { "Z", new JRaw( "/[a-zA-Z]/" ) } };
            }

            InnerCtl.Mask = l_oMask;

            string l_strPattern;
            if ( Form.Validator.Patterns.TryGetValue( Validation, out l_strPattern ) )
            {
                // Without a matching pattern the inner control keeps whatever pattern it already
                // had.
                InnerCtl.Pattern = l_strPattern;
            }
        }

        protected override DataRecord GetCtlTreeRecord( System.Collections.Generic.HashSet<string> a_referencedPaths )
        {
            DataRecord l_ctlTreeRecord = base.GetCtlTreeRecord(a_referencedPaths);

                // Adds the validation name and AllowShorter to the record built by the base
                // control, as delegates keyed by property name.
                FillCtlTree(l_ctlTreeRecord, a_referencedPaths,
                new Dictionary<string, System.Func<object>>
                {
                    { "Validation", () => Validation },
                    { "AllowShorter", () => AllowShorter }
                });

                return l_ctlTreeRecord;
        }
    }
}
