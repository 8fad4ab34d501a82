/*
 * Provides a yes/no list filter. A combo box offers empty, yes and no options. Its selected value,
 * or the auto-run input when AutoRun is set, becomes a nullable bool through ConvertUserInput.
 * BuildControlTree creates the combo and sets a render delegate that draws it. It must run before
 * UserInput, JavaScriptInputValue, JsonValue or the tab-order list read the combo. DoModifyQuery
 * then adds an equality restriction on FilterColumn only when a value was chosen and
 * CompareOperator is AreEqual.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.UI;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    /// <summary>
    /// Flavour field that converts boolean result into checkbox control.
    /// </summary>
    public class BoolField : StandardField
    {
        /// <summary>
        /// Created by BuildControlmTbInput, so it is null until BuildControlTree has run.
        /// </summary>
        private KendoStringComboBoxControl _boolValues;

        /// <summary>
        /// How the user's input value will be compared with column value.
        /// </summary>
        public Restrict.OP CompareOperator { get; set; }

        /// <summary>
        /// Builds all controls and sets up the data.
        /// </summary>
        /// <param name="ffFlavour">Desired field structure that provides all information for setting up the field.</param>
        public BoolField(StandardFieldFlavour ffFlavour) : base(ffFlavour) { }

        protected override void DoSetUpSpecific(StandardFieldFlavour flavour) { }

        private void BuildControlmTbInput()
        {
            _boolValues = new KendoStringComboBoxControl
                            {
                                    EnableViewState = false,
                                    ID = "_boolValues",
                                    Visible = !AutoRun
                            };

            // The empty option means no filter: it converts to null, and DoModifyQuery then adds
            // nothing.
            _boolValues.AddOption(string.Empty, string.Empty);
            // Invariant culture gives the option values "True" and "False", which ConvertUserInput
            // matches case-insensitively; only the shown text comes from Localization.
            _boolValues.AddOption(Localization.Yes, true.ToString(CultureInfo.InvariantCulture));
            _boolValues.AddOption(Localization.No, false.ToString(CultureInfo.InvariantCulture));

            // A null DefaultInput leaves no value selected.
            _boolValues.SelectedValue = DefaultInput?.ToString();
        }

        protected override void BuildControlTree()
        {
            BuildControlmTbInput();
            this.AddParsedSubObject(_boolValues);

            this.SetRenderMethodDelegate(RenderControl);
        }

        private void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            // The combo is the only child added in BuildControlTree, so index 0 is always it.
            parameterContainer.Controls[0].RenderControl(output);
        }

        public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            var userInput = UserInput;

            // No selection or unrecognised text gives null, so the field adds no restriction.
            if (string.IsNullOrEmpty(userInput?.ToString()))
                return;

            // Any non-null input here can only be the bool produced by ConvertUserInput.
            bool value = (bool)userInput;

            var compareOperator = CompareOperator;

            // Only AreEqual produces a restriction; any other operator leaves the list unchanged.
            switch (compareOperator)
            {
                case Restrict.OP.AreEqual:
                    newRestricts.Add(new Restrict(FilterColumn, value, compareOperator));
                    break;
            }
        }

        public override string JavaScriptInputValue
        {
            get
            {
                // In auto-run the combo is hidden, so the fixed input is emitted as a quoted
                // JavaScript string literal, or as an empty literal when there is none.
                if (AutoRun)
                {
                    if (AutoRunInput != null)
                        return "\'" + AutoRunInput + "\'";
                    return "\'\'";
                }
                return "document.getElementById('" + _boolValues.ClientID + "').value";
            }
        }

        public override bool
            Validate(List<string> errors, List<string> warnings)
        {
            // Any selection is acceptable because unrecognised text just converts to null.
            return true;
        }

        public override object UserInput
        {
            get
            {
                string raw = AutoRun
                                        ? AutoRunInput?.ToString()
                                        : _boolValues.SelectedValue;

                return ConvertUserInput(raw);
            }
            // A null value selects the empty option's value, clearing the filter.
            set => _boolValues.SelectedValue = value?.ToString() ?? string.Empty;
        }

        protected override object ConvertUserInput(string input)
        {
            if (string.IsNullOrEmpty(input))
                return null;

            // Besides the invariant "True"/"False" option values, the words "tak" and "nie" are
            // also accepted. For example, "TRUE" gives true, and "maybe" falls through to null.
            if (input.Equals("true", StringComparison.CurrentCultureIgnoreCase) ||
                    input.Equals("tak", StringComparison.CurrentCultureIgnoreCase))
                return true;

            return (input.Equals("false", StringComparison.CurrentCultureIgnoreCase) ||
                    input.Equals("nie", StringComparison.CurrentCultureIgnoreCase)) ? ((object)false) : null;
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>() { _boolValues.ClientID };
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                var baseValue = new Dictionary<string, object>()
                {
                        {"value", _boolValues.JavaScriptValue}
                };

                return baseValue;
            }
        }
        public override void SetValue(Filter filter)
        {
            // The filter value must be a string such as "True" or "False" that matches an option
            // value.
            _boolValues.SelectedValue = (string)filter.Value;
        }
    }
}
