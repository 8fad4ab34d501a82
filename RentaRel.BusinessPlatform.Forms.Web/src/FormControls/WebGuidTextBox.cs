/*
 * Edits a GUID through a masked text box. The 36-character mask uses "H" placeholders, restricted
 * by a client rule to hexadecimal digits, with hyphens in the standard 8-4-4-4-12 layout.
 * FieldCurrentValue turns the text into a Guid, or into null when the text is empty, and reports
 * unparseable text as a FieldValidationException. DisplayValue writes to the box only when a
 * data-source path is set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(GuidTextBoxDefinition))]
    public class WebGuidTextBox : WebTextBox<KendoMaskedControl>, IGuidTextBox
    {
        private const string SmStrGuidPattern = "________-____-____-____-____________";
        private const string SmStrGuidMask = "HHHHHHHH-HHHH-HHHH-HHHH-HHHHHHHHHHHH";

        public WebGuidTextBox(GuidTextBoxDefinition fieldTextBoxGuid)
            : base(fieldTextBoxGuid)
        {
            AddValidations = fieldTextBoxGuid.AddValidations;
        }

        /// <summary>Dodatkowe walidacje kontrolki</summary>
        public List<AdditionalFieldValidator> AddValidations { get; set; }

        /// <inheritdoc />
        protected internal override object FieldCurrentValue
        {
            get
            {
                try
                {
                    // Empty text gives null. A partly filled mask fails to parse and takes the
                    // catch path below.
                    return string.IsNullOrEmpty(InnerCtl.Text) ? (Guid?)null : new Guid(InnerCtl.Text);
                }
                catch (FormatException)
                {
                    // The exception carries this control, the localized format message and the
                    // inner control's client id.
                    throw new FieldValidationException(this, FormsWeb.UnikalnyIdentyfikatorGUIDPowinienSkladacSieZ32CyfrRozdzielonych4KreskamiXxxxxxxxXxxxXxxxXxxxXxxxxxxxxxxx, m_wcInnerControl.ClientID);
                }
            }
        }

        /// <inheritdoc />
        protected override void DisplayValue(object value)
        {
            // Without a data-source path, the box keeps its current text.
            if (!string.IsNullOrEmpty(DataSource?.DataSource))
            {
                InnerCtl.Text = value?.ToString() ?? string.Empty;
            }
        }

        /// <inheritdoc />
        protected override void InitializeInnerControl()
        {
            InnerCtl.Mask = SmStrGuidMask;
            // JRaw emits the regex unquoted in the client options, so "H" accepts exactly one
            // character from 0-9, a-f or A-F.
            InnerCtl.Rules = new Dictionary<string, object> { { "H", new JRaw("/[0-9a-fA-F]/") } };
            InnerCtl.Pattern = SmStrGuidPattern;
            InnerCtl.AddClass("guid-field");
        }

        /// <inheritdoc />
        protected override bool IsContentEmpty()
        {
            // Emptiness is judged by Value, not by the raw text.
            return Value == null;
        }
    }
}
