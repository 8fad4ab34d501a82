/*
 * Hosts a custom filter control whose type name comes from the flavour, and forwards the filter
 * lifecycle to it. The constructor creates the control by reflection, initializes it, and rewrites
 * the flavour's auto-run setting to match it. Validation, query and result changes, column
 * changes, keyword values, stored values and tab order all go to the control. When there is no
 * control, these fall back to no-ops, success or the base behaviour. UserInput is always null and
 * JavaScriptInputValue is empty, because the hosted control holds the value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Formula;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class WrapperField : StandardField
    {
        public override object UserInput { get { return null; } set { } }

        public override string JavaScriptInputValue => string.Empty;

        /// <summary>
        /// Takes the control's AutoRun when a control exists, otherwise the base value.
        /// </summary>
        public override bool AutoRun => this._control?.AutoRun ?? base.AutoRun;

        #region Fields
        private VbpCustomFilterBase _control;

        #endregion
        public WrapperField(WrapperFieldSpecificFlavour ffFlavour) : base(ffFlavour)
        {
            // Loading in the constructor means the control exists before InitializeFilter and
            // BuildControlTree run.
            InnerLoadControl(ffFlavour);
        }

        protected override object ConvertUserInput(string input)
        {
            return input;
        }

        public override void InitializeFilter(IFormulaValueContext a_formulaValueContex)
        {
            // Unlike the other members there is no null check here; this relies on the constructor
            // having created the control.
            this._control.Configuration = a_formulaValueContex.Configuration;
            base.InitializeFilter(a_formulaValueContex);
        }

        protected override void BuildControlTree()
        {
            if (_control != null)
            {
                AddParsedSubObject(this._control);
            }
            
            SetRenderMethodDelegate(RenderControl);
        }

        public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            this._control?.ModifyRestrictions(newRestricts, columns);
        }

        public override bool Validate(List<string> errors, List<string> warnings)
        {
            // A missing control counts as valid.
            return this._control == null || this._control.Validate(errors, warnings);
        }

        public override void ModifyResults(System.Data.DataTable results)
        {
            this._control?.ModifyResult(results);
        }

        public override void ModifyColumns(FlavouredObjectCollection<ColumnDefinition, ColumnDefinition> columns)
        {
            this._control?.ModifyVisibleColumns(columns);
        }

        public override void SetKeywordValue(IDictionary htParams)
        {
            this._control?.SetKeywordValues(htParams);
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return this._control == null ? base.GetTabOrderSortedControlIds() : this._control.GetTabOrderSortedControlIds();
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                // Without a control or control id the dictionary is empty; otherwise JRaw emits a
                // jQuery expression that reads the control's value in the browser.
                return this._control?.FilterControlId == null ? 
                    new Dictionary<string, object>() : 
                    new Dictionary<string, object>{{ "value", new JRaw($"$('#{this._control.FilterControlId}').val()") }};
            }
        }

        public override void SetValue(Filter filter)
        {
            this._control?.SetValue(filter);
        }

        private static void RenderControl(System.Web.UI.HtmlTextWriter output, System.Web.UI.Control container)
        {
            // Renders only the first child, which is the hosted control when one was added.
            container.Controls[0].RenderControl(output);
        }

        private void InnerLoadControl(WrapperFieldSpecificFlavour flavour)
        {
            // Type.GetType returns null for a name it cannot resolve, which makes CreateInstance
            // throw; a type not derived from VbpCustomFilterBase fails the cast.
            var type = Type.GetType(flavour.SelectedControl);
            this._control = (VbpCustomFilterBase)Activator.CreateInstance(type);
            this._control.Initialize(this, Flavour.ParentConfigStrategy);
            // Writes the control's AutoRun back into the flavour as a constant, so later reads of
            // the flavour match the hosted control.
            flavour.AutoRun = new ConstantValue<FilterAutoRunStates>(this.AutoRun ? FilterAutoRunStates.AutoRun : FilterAutoRunStates.Active);
        }

        public void ModifyGeneratedRestrictions(List<Restrict> currentRestrictions)
        {
            // Passes restrictions that have already been generated to the control, which may
            // change the list in place.
            this._control?.ModifyGeneratedRestrictions(currentRestrictions);
        }
    }
}
