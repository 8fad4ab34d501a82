/*
 * Kendo text box that turns into a text area once Rows is above one. It sends max length, an
 * optional statistics pattern and the row count to the client initializer. When the instance is
 * exactly KendoTextBoxControl, client script reads the value straight from the element with
 * jQuery; subclasses keep the base expressions.
 */
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoTextBoxControl : KendoBaseControl
    {
        private bool? _isTextBoxControl;

        /// <summary>
        /// The exact-type check is cached on first use; subclasses get false and fall back to base
        /// behaviour.
        /// </summary>
        private bool IsTextBoxControl => _isTextBoxControl ?? (_isTextBoxControl = GetType() == typeof(KendoTextBoxControl)).Value;

        private JRaw _kendoJavaScriptControl;

        /// <summary>
        /// Built once and cached, using the ClientID at the moment of first access.
        /// </summary>
        public override JRaw KendoJavaScriptControl => _kendoJavaScriptControl ?? (_kendoJavaScriptControl = IsTextBoxControl ? new JRaw($"$('#{ClientID}')") : base.KendoJavaScriptControl);

        private JRaw _javaScriptValue;

        public override JRaw JavaScriptValue => _javaScriptValue ?? (_javaScriptValue = IsTextBoxControl ? new JRaw($"{KendoJavaScriptControl}.val()") : base.JavaScriptValue);

        private int _rows;

        protected bool IsTextArea { get; private set; }

        public override int Rows
        {
            get => _rows;
            set
            {
                _rows = value;
                // A value of 2 or more makes a text area; 0 or 1 does not.
                IsTextArea = value > 1;
            }
        }

        public string SignsNumberPatternText { get; set; }

        public WebControl StatisticsControl { get; set; }

        public bool IsSignsNumberVisible { get; set; }

        protected override string InitializationJavaScriptFunction => "kendoArchTextBox";

        public override object PrepareArguments(Dictionary<string, object> currentArguments)
        {
            // The base result is discarded. currentArguments is changed in place and returned.
            base.PrepareArguments(currentArguments);
            currentArguments["maxLength"] = MaxLength;
            if (IsSignsNumberVisible)
            {
                currentArguments["statPattern"] = SignsNumberPatternText;
            }
            // A rows value the caller already supplied is kept.
            if (IsTextArea && !currentArguments.ContainsKey("rows"))
            {
                currentArguments.Add("rows", Rows);
            }

            return currentArguments;
        }
    }
}
