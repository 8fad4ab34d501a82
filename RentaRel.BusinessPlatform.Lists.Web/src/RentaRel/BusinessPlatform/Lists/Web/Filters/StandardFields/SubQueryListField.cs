/*
 * Adds a query restriction whose value is a configured SQL subquery, and shows only a checkbox
 * that switches the restriction on. DoSetUpSpecific copies Sql, ValueField and Operator from a
 * SubQueryFieldSpecificFlavour. SetKeywordValue may then put the parent id and version into Sql
 * before DoModifyQuery adds the restriction. The restriction is added when the field runs
 * automatically, when the box is checked, or when the box has not been built yet. UserInput is
 * always null, and the JSON value is a client-side expression that reads the checkbox state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Formula;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using RentaRel.Framework.UserMessages;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class SubQueryListField : StandardFieldWithPredefinedParameters
    {
        /// <summary>
        /// Keys looked up in the dictionary passed to SetKeywordValue.
        /// </summary>
        public const string ParentID = "ParentId";
        public const string ParentVersionID = "ParentVersionID";



        #region Fields

        /// <summary>
        /// Created by BuildControlTree and null until then; DoModifyQuery treats a null box as
        /// active.
        /// </summary>
        private CheckBox _activeFilterCheckBox;
        #endregion

        public string Sql { get; set; }
        public string ValueField { get; set; }

        public QueryAbstraction.Restrict.OP Operator { get; set; }

        public SubQueryListField(StandardFieldFlavour ffFlavour) : base(ffFlavour)
        {
        }

        /// <summary>
        /// Runs only for flavours other than SubQueryFieldSpecificFlavour whose auto-run comes from
        /// a formula and is currently on. With an empty or missing default value, an error is shown
        /// and AutoRun is turned off, so the filter is shown instead.
        /// </summary>
        protected override void ComputeAutoRun(StandardFieldFlavour fieldFlavour, FilterDefaultValue defaultValue)
        {
            if (!(fieldFlavour is SubQueryFieldSpecificFlavour) && fieldFlavour.AutoRun is VisibilityFormulaValue && AutoRun)
            {
                if (string.IsNullOrEmpty(defaultValue?.Value))
                {
                    UserMessage.ShowError(string.Format(ListsWeb.Filtr0ZgodnieZFormulaZostalUstawionyNaAutomatycznyAleJegoWartoscDomyslnaJestPustaFiltrZostalPrzestawionyNaWidoczny, m_fflavour.Title.GetValue(this)));
                    AutoRun = false;
                }
            }
        }

        /// <summary>
        /// Reads always give null and assignments are ignored; the filter value is Sql.
        /// </summary>
        public override object UserInput { get { return null; } set { } }

        protected override object ConvertUserInput(string input)
        {
            // The input is ignored; the subquery text is the converted value.
            return Sql;
        }

        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            // The cast throws InvalidCastException for any other flavour type.
            SubQueryFieldSpecificFlavour temp = (SubQueryFieldSpecificFlavour)flavour;
            Sql = temp.Sql;
            ValueField = temp.ValueField;
            Operator = temp.Operator;
        }


        private void BuildCheckBox()
        {
            _activeFilterCheckBox = new CheckBox();

            _activeFilterCheckBox.ID = "_activeFilterCheckBox";
            _activeFilterCheckBox.Checked = false;
            _activeFilterCheckBox.InputAttributes["class"] = "k-checkbox k-checkbox-md k-rounded-md";
        }

        protected override void BuildControlTree()
        {
            BuildCheckBox();
            AddParsedSubObject(_activeFilterCheckBox);
            // The delegate renders only the first child, which is the checkbox added just before.
            SetRenderMethodDelegate(RenderControl);
        }


        private void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            parameterContainer.Controls[0].RenderControl(output);
        }

        public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            // && binds tighter than ||, so this reads as AutoRun || (box exists and is checked) ||
            // box is null. For example, AutoRun false with an unchecked box adds nothing.
            if (AutoRun || (_activeFilterCheckBox != null && _activeFilterCheckBox.Checked || _activeFilterCheckBox == null))
            {
                // Sql goes through FillPredefinedParameters when the restriction is built, after
                // any parent substitution done by SetKeywordValue.
                newRestricts.Add(new Restrict(this.FilterColumn, this.FillPredefinedParameters(this.Sql), this.Operator));
            }
        }

       
        public override void SetKeywordValue(IDictionary htParams)
        {
            // Matching ignores case, and Sql is overwritten, so the tokens are gone after the
            // first substitution. If no parent id was supplied, the token stays in Sql. Example:
            // "... = @parent" with ParentId 42 becomes "... = 42".
            if (Regex.IsMatch(this.Sql, "@Parent|@Nadrzędny", RegexOptions.IgnoreCase))
            {
                var parentID = htParams[ParentID];
                if (parentID != null)
                {
                    this.Sql = Regex.Replace(this.Sql, "@Parent|@Nadrzędny", parentID.ToString(), RegexOptions.IgnoreCase);
                }
            }
            // Same substitution for the version tokens, using the ParentVersionID entry.
            if (Regex.IsMatch(this.Sql, "@Version|@Wersja", RegexOptions.IgnoreCase))
            {
                var parentVersionID = htParams[ParentVersionID];
                if (parentVersionID != null)
                {
                    this.Sql = Regex.Replace(this.Sql, "@Version|@Wersja", parentVersionID.ToString(), RegexOptions.IgnoreCase);
                }
            }
        }

 


 


        public override string JavaScriptInputValue
        {
            // An empty JavaScript string literal, because the value lives in the checkbox.
            get { return "''"; }
        }

        public override bool Validate(List<string> errors, List<string> warnings)
        {
           
            return true;
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            // Needs BuildControlTree to have run, since the checkbox is dereferenced without a
            // null check.
            return new List<string>{_activeFilterCheckBox.ClientID};
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                // JRaw keeps the jQuery expression unquoted in the JSON, so the browser evaluates
                // it to true or false.
                return new Dictionary<string, object>{{ "value", new JRaw($"$('#{this._activeFilterCheckBox.ClientID}').prop('checked')") }};
            }
        }

        public override void SetValue(Filter filter)
        {
            // The box is checked only when the value's text equals bool.TrueString exactly; a null
            // value unchecks it.
            _activeFilterCheckBox.Checked = filter.Value?.ToString() == bool.TrueString;
        }
    }
}
