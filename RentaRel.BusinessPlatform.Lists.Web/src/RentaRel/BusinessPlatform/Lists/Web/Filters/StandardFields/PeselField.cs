/*
 * Provides a list filter field with a masked box of eleven digits for a PESEL number. The box's
 * text, trimmed of underscores and optionally converted through InputType, becomes a single query
 * condition. DoSetUpSpecific takes the input type and compare operator from a
 * PeselFieldSpecificFlavour. BuildControlTree creates and registers the control, which is hidden
 * in AutoRun mode, where AutoRunInput supplies the value. Validate passes the trimmed text to a
 * PESEL check and turns a failing result into a localized message through GetValidationMessage.
 * DoModifyQuery turns LIKE searches into prefix searches until all eleven characters are typed.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts.Utility;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;

using Restrict = RentaRel.BusinessPlatform.Lists.QueryAbstraction.Restrict;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class PeselField : StandardField
    {
        public bool AddColumnWhenNotEmpty { get; set; }

        public Restrict.OP CompareOperator { get; set; }

        public InputTypeDef InputType { get; set; }

        /// <summary>
        /// Assigned only in BuildControlm_tbInput, so Text, UserInput and the other members that
        /// read it need BuildControlTree to have run first.
        /// </summary>
        protected KendoMaskedControl Pesel;

        public string Text { get => Pesel.Text; set => Pesel.Text = value; }

        /// <summary>
        /// Conversion is on by default, but it does nothing until DoSetUpSpecific supplies an
        /// InputType.
        /// </summary>
        public bool ConvertToInputType { get; set; } = true;

        /// <summary>
        /// Konstruktor standardowy, bez przekazywania parametrów typowych kontrolki
        /// </summary>
        public PeselField(StandardFieldFlavour ffFlavour) : base(ffFlavour) { }

        public override string JavaScriptInputValue
        {
            get
            {
                // Gives a client-side expression: the element's current value, or in AutoRun mode
                // the AutoRunInput quoted as a literal ('' when null).
                return !this.AutoRun ? "document.getElementById('" + Pesel.ClientID + "').value" : (this.AutoRunInput != null ? "'" + this.AutoRunInput + "'" : "''");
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
                // Underscores at either end, such as unfilled mask positions, are trimmed.
                // Example: "85010_____" becomes "85010".
                var input = !this.AutoRun ? Pesel.Text?.Trim('_') : this.AutoRunInput?.ToString();
                // Empty input gives null instead of an empty string, and DoModifyQuery treats that
                // as no filter.
                return !string.IsNullOrEmpty(input) ? this.ConvertUserInput(input) : null;
            }
            set
            {
                Pesel.Text = (string)value;
            }
        }

        protected override object ConvertUserInput(string input)
        {
            if (!this.ConvertToInputType || this.InputType == null)
            {
                return input;
            }

            return this.InputType.ConvertValue(input);
        }

        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            var specialFlavour = (PeselFieldSpecificFlavour)flavour;
            // Creates the converter from the type recorded in the flavour; ConvertUserInput uses
            // it when ConvertToInputType is true.
            this.InputType = InputTypeDef.Create(new TypeBasedCreationArgs(specialFlavour.InputType));
            this.CompareOperator = specialFlavour.CompareOperator;
        }

        #region Validate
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
            // Empty text counts as None, so a blank field passes. Otherwise the check receives the
            // underscore-trimmed text.
            var validationRes = string.IsNullOrEmpty(Pesel.Text) ? Check.PeselValidation.None : Check.CheckIdentyficator.CheckPesel(Pesel.Text.Trim('_'));
            if (errors != null && validationRes != Check.PeselValidation.None)
            {
                // The message depends on the kind of failure; see GetValidationMessage.
                errors.Add(this.GetValidationMessage(validationRes));
                return false;
            }
            return true;
        }
        #endregion Validate

        /// <summary>
        /// Metoda odpowiadająca za modyfikację warunków WHERE w zapytaniu w zależnosci od input
        /// </summary>
        /// <param name="newRestricts">Lista warunków do dodania.</param>
        /// <param name="columns">Lista wszystkich dostepnych do pokazania in select</param>
        public override void DoModifyQuery(List<Restrict> newRestricts, List<Columns.Interfaces.IColumn> columns)
        {
            object input = this.UserInput;
            // The value may be of a non-string type if InputType converted it.
            if (!string.IsNullOrEmpty(Convert.ToString(input)))
            {

                var op = CompareOperator;

                // Only these two operators get prefix handling; every other operator uses the
                // value as it is.
                if (op == Restrict.OP.LIKE || op == Restrict.OP.NOT_LIKE)
                {
                    // A value that InputType converted to a non-string keeps the chosen operator
                    // and gets no percent sign.
                    if (input is string stringInput)
                    {
                        // A partial entry becomes a prefix pattern. Example: "850101" with LIKE
                        // searches for "850101%".
                        if (stringInput.Length < 11)
                        {
                            input = stringInput + "%";
                        }
                        else
                        {
                            // Eleven or more characters means a full number, so the search becomes
                            // an exact match.
                            op = Restrict.OP.EQ;
                        }
                    }
                }

                newRestricts.Add(new Restrict(this.FilterColumn, input, op));
            }
        }

        public override void ModifyColumns(FlavouredObjectCollection<Columns.ColumnDefinition, Columns.ColumnDefinition> columns)
        {
            base.ModifyColumns(columns);

            // Uses the raw posted form value of the control, so any text sent by the browser adds
            // the filter column.
            if (this.AddColumnWhenNotEmpty && !string.IsNullOrEmpty(Request.Form[this.Pesel.UniqueID]))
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
            return new List<string>() { this.Pesel.ClientID };
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                return new Dictionary<string, object>
                {
                    {"value", Pesel.JavaScriptValue}
                };
            }
        }

        public override void SetValue(Filter filter)
        {
            Pesel.Text = (string)filter.Value;
        }

        #region kontrolki
        private void BuildControlm_tbInput()
        {
            // The mask allows eleven digits. The width is the field's Width taken as a percentage,
            // and the initial text comes from DefaultInput, which must be a string or null.
            this.Pesel = new KendoMaskedControl
            {
                Mask = "99999999999",
                Width = System.Web.UI.WebControls.Unit.Percentage(Width),
                ID = "Pesel",
                Text = this.DefaultInput == null ? string.Empty : (string)this.DefaultInput,
                Visible = !this.AutoRun
            };
        }

        protected override void BuildControlTree()
        {
            this.BuildControlm_tbInput();

            // The control becomes child 0, which RenderControl writes.
            this.AddParsedSubObject(this.Pesel);

            //Metoda<,, RenderControl zostanie przypisana do metody deleguj?cej
            this.SetRenderMethodDelegate(this.RenderControl);
        }

        private void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            parameterContainer.Controls[0].RenderControl(output);
        }

        /// <summary>
        /// Turns a PeselValidation value into a localized message. The length messages show the
        /// trimmed text length; for example nine digits typed gives a too-short message formatted
        /// with 9. Unlisted values fall back to a general invalid-number message.
        /// </summary>
        private string GetValidationMessage(Check.PeselValidation peselValidation)
        {
            string result;
            switch (peselValidation)
            {
                case Check.PeselValidation.InvalidFormat:
                    result = ListsWeb.PESELPowinienZawieracWylacznieCyfry;
                    break;
                case Check.PeselValidation.NumberTooLong:
                    result = string.Format(ListsWeb.NumerPeselTooLong, Pesel.Text.Trim('_').Length);
                    break;
                case Check.PeselValidation.NumberTooShort:
                    result = string.Format(ListsWeb.NumerPeselTooShort, Pesel.Text.Trim('_').Length);
                    break;
                case Check.PeselValidation.InvalidCheckSumm:
                    result = ListsWeb.NiepoprawnaSumaKontrolnaNumeruPESEL;
                    break;
                default:
                    result = ListsWeb.NumerPESELJestNieprawidlowy;
                    break;
            }

            return result;
        }
        #endregion kontrolki
    }
}
