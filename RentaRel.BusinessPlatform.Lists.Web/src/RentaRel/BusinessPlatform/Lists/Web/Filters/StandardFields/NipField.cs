/*
 * Provides a list filter field that shows one masked text box for a NIP number, validates what was
 * typed and turns it into query conditions. DoSetUpSpecific copies settings from a
 * NipFieldSpecificFlavour, and BuildControlTree then creates the masked control, choosing its mask
 * from WithoutDashes and NipType. UserInput reads the box (or AutoRunInput when AutoRun is set)
 * and may convert it through InputType. DoModifyQuery strips dashes and adds one OR group of three
 * conditions: the bare digits and two dashed layouts, so stored values in any of those forms can
 * match. Input is assigned only while the control tree is built, so members that read it need
 * BuildControlTree to have run.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using Restrict=RentaRel.BusinessPlatform.Lists.QueryAbstraction.Restrict;
using ComplexRestrict=RentaRel.BusinessPlatform.Lists.QueryAbstraction.ComplexRestrict;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class NipField : StandardField
    {
        public bool AddColumnWhenNotEmpty { get; set; }
        public bool ConvertToInputType { get; set; }

        private WildcardSearchMode _wildcardSearch;

        public WildcardSearchMode WildcardSearch
        {
            get => _wildcardSearch;

            set
            {
                // Any mode other than NoWildcards switches CompareOperator to LIKE. Setting
                // NoWildcards later leaves whatever operator is already there.
                _wildcardSearch = value;
                if (_wildcardSearch != WildcardSearchMode.NoWildcards)
                {
                    CompareOperator = Restrict.OP.LIKE;
                }
            }
        }

        /// <summary>
        /// True when a wildcard mode is used, false when the mode is NoWildcards.
        /// </summary>
        public override bool UsedWildcard => WildcardSearch != WildcardSearchMode.NoWildcards;
        /// <summary>
        /// Applied in OnPreRender only when greater than zero; zero keeps the control's own limit.
        /// </summary>
        public int MaximumLength { get; set; }

        public int MinimumLength { get; set; }

        public Restrict.OP CompareOperator { get; set; }

        public InputTypeDef InputType { get; set; }

        public bool WithoutDashes { get; set; }

        /// <summary>
        /// Created in BuildControlmTbInput; it is null until BuildControlTree runs, and Nip,
        /// UserInput and the render methods read it.
        /// </summary>
        protected KendoMaskedControl Input;

        public string Nip { get => Input.Text; set => Input.Text = value; }

        public NipFieldType NipType { get; set; }

        /// <summary>
        /// Konstruktor standardowy, bez przekazywania parametrów typowych kontrolki
        /// </summary>
        public NipField(StandardFieldFlavour ffFlavour) : base(ffFlavour)
        {

            // EQ is the starting operator; DoSetUpSpecific can later turn it into LIKE through the
            // WildcardSearch setter.
            this.CompareOperator = RentaRel.BusinessPlatform.Lists.QueryAbstraction.Restrict.OP.EQ;
            this.ConvertToInputType = true;
        }

        public override string JavaScriptInputValue
        {
            get
            {
                // Returns a JavaScript expression, not a value. In AutoRun mode it is a quoted
                // literal, for example AutoRunInput 1234567890 gives '1234567890', and null gives
                // ''. Otherwise it reads the element's value by its client id.
                if (this.AutoRun)
                {
                    return this.AutoRunInput != null ? "'" + this.AutoRunInput + "'" : "''";
                }
                else
                {
                    return "document.getElementById('" + Input.ClientID + "').value";
                }
            }
        }

        /// <summary>
        /// Dostęp do danych wejściowych wprowadzonych w polu.
        /// </summary>
        /// <returns>
        /// Dane wprowadzone w polu.
        /// </returns>
        public override object UserInput
        {
            get
            {
                // AutoRun takes its text from AutoRunInput instead of the box, and the text then
                // passes through ConvertUserInput.
                return this.ConvertUserInput(!this.AutoRun ? Input.Text : this.AutoRunInput?.ToString());
            }
            set
            {
                Input.Text = (string)value;
            }
        }

        protected override object ConvertUserInput(string input)
        {
            // Null, or conversion switched off, returns the text unchanged.
            if (!this.ConvertToInputType || input == null)
            {
                return input;
            }

            // Without an InputType from setup there is nothing to convert with, so the raw string
            // is kept.
            if (this.InputType == null)
            {
                return input;
            }

            return this.InputType.ConvertValue(input);
        }

        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            // The cast throws if setup passes a flavour of another type.
            var specific = (NipFieldSpecificFlavour)flavour;

            this.ConvertToInputType = specific.ConvertToInputType;
            this.AddColumnWhenNotEmpty = specific.AddColumnWhenNotEmpty;
            this.NipType = specific.NipTypeSelected;
            this.WithoutDashes = specific.WithoutDashes;

            this.InputType = InputTypeDef.Create(new TypeBasedCreationArgs(specific.InputType));
            // Assigned last because its setter may replace CompareOperator with LIKE.
            this.WildcardSearch = specific.WildcardSearch;
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            if (this.MaximumLength > 0)
            {
                this.Input.MaxLength = this.MaximumLength;
            }
        }

        /// <summary>
        /// Metoda odpowiadająca za walidację danych wprowadzonych w polu.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <param name="warnings">The warnings.</param>
        /// <returns>
        /// True jeżeli dane spełniły warunki walidacji.
        /// </returns>
        public override bool Validate(List<string> errors, List<string> warnings)
        {
            // An empty field passes; entered text must be a NIP with a valid check digit.
            bool result = string.IsNullOrEmpty(this.Input.Text) || Framework.Validation.CheckIdentyficator.CheckNip(this.Input.Text);
            // Empty text counts as valid; a message is added only when an error list was supplied.
            if (!result && errors != null)
            {
                errors.Add(ListsWeb.WprowadzonoNieprawidlowyNumerNIP);
            }
            return result;
        }

        /// <summary>
        /// Metoda odpowiadająca za modyfikację warunków WHERE w zapytaniu w zależnosci od input
        /// </summary>
        /// <param name="newRestricts">Lista warunków do dodania.</param>
        /// <param name="columns">Lista wszystkich dostepnych do pokazania in select</param>
        public override void DoModifyQuery(List<Restrict> newRestricts, List<Columns.Interfaces.IColumn> columns)
        {
            // The as-cast gives null when InputType turned the text into a non-string value, and
            // then no condition is added.
            string input = UserInput as string;
            if (string.IsNullOrEmpty(input))
            {
                return;
            }

            List<Restrict> restricts = new List<Restrict>();

            // Dashes are removed so that all three variants start from the same digits. Example:
            // "123-45-67-890" becomes "1234567890". The Substring calls below need at least ten
            // characters after this step.
            string input1 = input.Replace("-", "");
            // All three conditions share one operator, and no percent sign is added here.
            var estarest = this.CompareOperator;
            restricts.Add(new Restrict(this.FilterColumn, input1, estarest));

            // Layout 3-2-2-3: "1234567890" becomes "123-45-67-890".
            var input2 = input1.Substring(0, 3) + "-" + input1.Substring(3, 2) + "-" + input1.Substring(5, 2) + "-" + input1.Substring(7, 3);
            var restrict = new Restrict(this.FilterColumn, input2, estarest);
            restricts.Add(restrict);

            // Layout 3-3-2-2: "1234567890" becomes "123-456-78-90".
            var input3 = input1.Substring(0, 3) + "-" + input1.Substring(3, 3) + "-" + input1.Substring(6, 2) + "-" + input1.Substring(8, 2);
            var restrict2 = new Restrict(this.FilterColumn, input3, estarest);
            restricts.Add(restrict2);

            // The three variants are added as a single OR entry, so a row matching any one layout
            // qualifies.
            newRestricts.Add(new ComplexRestrict(ComplexRestrict.OP_REL.OR, restricts));
        }

        public override void ModifyColumns(FlavouredObjectCollection<Columns.ColumnDefinition, Columns.ColumnDefinition> columns)
        {
            base.ModifyColumns(columns);

            // Checks the raw posted form value under the control's UniqueID rather than UserInput,
            // so the column is added whenever the browser sent any text.
            if (this.AddColumnWhenNotEmpty && !string.IsNullOrEmpty(Request.Form[this.Input.UniqueID]))
            {
                var designerColumn = new Columns.WebColumnDefinition() { Column = this.FilterColumn };
                columns.Add(designerColumn);
            }
        }

        /// <summary>
        /// Zwraca posortowaną listę identyfikatorów w postaci string
        /// </summary>
        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>() { Input.ClientID, Input.ClientID };
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                // Exposes the control's JavaScriptValue under the key "value".
                return new Dictionary<string, object>
                {
                    {"value", Input.JavaScriptValue}
                };
            }
        }

        public override void SetValue(Filter filter)
        {
            // The cast throws if the stored filter value is not a string.
            Input.Text = (string)filter.Value;
        }

        #region Kontrolki
        private void BuildControlmTbInput()
        {
            // Ten plain digits is the mask when WithoutDashes is set, or when NipType is neither
            // case below.
            var mask = "0000000000";

            if (!this.WithoutDashes)
            {
                switch (NipType)
                {
                    case NipFieldType.SpecialNip:
                        mask = "000-000-00-00";
                        break;
                    case NipFieldType.OrdinaryNip:
                        mask = "000-00-00-000";
                        break;
                }
            }

            // A new control is built on each call, replacing any earlier instance.
            Input = new KendoMaskedControl { Mask = mask };
        }

        protected override void BuildControlTree()
        {
            BuildControlmTbInput();

            this.AddParsedSubObject(Input);

            // Rendering goes through RenderControl, which writes the child controls added above.
            this.SetRenderMethodDelegate(RenderControl);
        }

        private void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            // Index 0 is the control added in BuildControlTree.
            parameterContainer.Controls[0].RenderControl(output);
            if (parameterContainer.Controls.Count > 1)
            {
                //ten warunek na wszelki wypadek
                parameterContainer.Controls[1].RenderControl(output);
            }
        }

        #endregion Kontrolki
    }
}
