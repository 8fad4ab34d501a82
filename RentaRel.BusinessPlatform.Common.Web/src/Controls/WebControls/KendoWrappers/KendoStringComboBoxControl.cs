/*
 * String-valued drop-down in which the stored text is the value as is, an empty string means no
 * selection and parsing never fails. A single-select control becomes a searchable combo box or a
 * plain drop-down list depending on EnableSearch. A multi-select control uses the base
 * initializer.
 */
using System.Web.UI.WebControls;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoStringComboBoxControl : KendoTypedDropDownControl<string>
    {
        public bool EnableSearch { get; set; }

        public Unit MaxOptionHeight { get; set; }

        protected override string EmptyValue => string.Empty;

        protected override string ConvertValue(string valueAsString)
        {
            return (valueAsString);
        }

        protected override bool IsEmpty(string value)
        {
            return value == EmptyValue;
        }

        protected override bool TryParse(string value, out string output)
        {
            output = value;
            return true;
        }

        protected override string InitializationJavaScriptFunction
        {
            get
            {
                if (!MultiSelect)
                {
                    // EnableSearch matters only when MultiSelect is false.
                    return EnableSearch ? "kendoArchComboBox" : "kendoDropDownList";
                }
                return base.InitializationJavaScriptFunction;
            }
        }
    }
}
