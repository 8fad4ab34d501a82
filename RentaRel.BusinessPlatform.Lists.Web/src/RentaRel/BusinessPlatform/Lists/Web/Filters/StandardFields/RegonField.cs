/*
 * Provides a list filter field with a masked box for a REGON number whose mask and full length
 * depend on a RegonFieldType from setup. DoSetUpSpecific stores the input type, compare operator
 * and REGON type. BuildControlTree then builds the control with a mask of 9 or 14 digits for that
 * type. UserInput returns the box text (or AutoRunInput) or null when empty, optionally converted
 * through InputType. DoModifyQuery adds one OR group: the value itself and, for LIKE searches on
 * more than nine characters, a second form with a dash after the ninth character, each made a
 * prefix pattern until the full length is reached.
 */
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using Restrict = RentaRel.BusinessPlatform.Lists.QueryAbstraction.Restrict;
using ComplexRestrict = RentaRel.BusinessPlatform.Lists.QueryAbstraction.ComplexRestrict;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class RegonField : StandardField
    {
        public bool AddColumnWhenNotEmpty { get; set; }

        public Restrict.OP CompareOperator { get; set; }

        public InputTypeDef InputType { get; set; }

        /// <summary>
        /// Assigned only in BuildRegonControl; members that read it need BuildControlTree to have
        /// run.
        /// </summary>
        protected KendoMaskedControl Regon;

        public string Text { get => Regon.Text; set => Regon.Text = value; }

        public bool ConvertToInputType { get; set; } = true;

        /// <summary>
        /// Read by BuildRegonControl and DoModifyQuery. The mask matches the type only if
        /// DoSetUpSpecific has run before BuildControlTree.
        /// </summary>
        private RegonFieldType _regonFieldType;

        /// <summary>
        /// Konstruktor standardowy, bez przekazywania parametrów typowych kontrolki
        /// </summary>
        public RegonField(StandardFieldFlavour ffFlavour) : base(ffFlavour) { }

        public override string JavaScriptInputValue
        {
            get
            {
                // Client-side expression: the element's value, or in AutoRun mode the AutoRunInput
                // as a quoted literal ('' when null).
                return !this.AutoRun ? "document.getElementById('" + Regon.ClientID + "').value" : (this.AutoRunInput != null ? "'" + this.AutoRunInput + "'" : "''");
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
                // The text is used as it is, with no trimming.
                var input = !this.AutoRun ? Regon.Text : this.AutoRunInput?.ToString();
                // Empty input gives null, which DoModifyQuery treats as no filter.
                return !string.IsNullOrEmpty(input) ? this.ConvertUserInput(input) : null;
            }
            set
            {
                Regon.Text = (string)value;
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
            // The cast throws if setup passes a flavour of another type.
            var specialFlavour = (RegonFieldSpecificFlavour)flavour;

            this.InputType = InputTypeDef.Create(new TypeBasedCreationArgs(specialFlavour.InputType));
            this.CompareOperator = specialFlavour.CompareOperator;
            this._regonFieldType = specialFlavour.RegonType;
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
            // An empty field passes; entered text must be a REGON with a valid check digit.
            bool result = string.IsNullOrEmpty(Regon.Text) || Framework.Validation.CheckIdentyficator.CheckRegon(Regon.Text);
            // Empty text counts as valid; a message is added only when an error list was supplied.
            if (!result && errors != null)
            {
                errors.Add(ListsWeb.WprowadzonoNieprawidlowyNumerREGON);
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
            object input = this.UserInput;
            // Stays null unless a LIKE search has more than nine characters, in which case it
            // holds the dashed second form.
            object input2 = null;
            if (input != null)
            {
                var op = CompareOperator;

                if (op == Restrict.OP.LIKE || op == Restrict.OP.NOT_LIKE)
                {
                    // LIKE handling works on the string form of the value.
                    var inputString = (string)input;

                    // Full length is 14 for NonRemodeled and ActivityIdentify. TeryterialUnit, or
                    // any other type, uses 9.
                    var length = _regonFieldType == RegonFieldType.NonRemodeled
                        ||
                        _regonFieldType == RegonFieldType.ActivityIdentify? 14 : 9;
                    // Example with TeryterialUnit: "1234" with LIKE becomes "1234%". Typing
                    // "123456789" reaches the full length and switches to EQ.
                    if (inputString.Length < length)
                    {
                        input = inputString + "%";
                    }
                    else
                    {
                        op = Restrict.OP.EQ;
                    }

                    // Built from the original string, with its own percent sign for prefix search, e.g.
                    // "12345678901234" also matches "123456789-01234".
                    if (inputString.Length > 9)
                    {
                        input2 = inputString.Substring(0, 9) + "-" + inputString.Substring(9, inputString.Length - 9);
                        // The dashed form gets a percent sign only while the entry is shorter than
                        // full length. Example: a complete 14-digit entry gives "123456789-01234"
                        // compared with EQ.
                        if (inputString.Length < length)
                        {
                            input2 = input2 + "%";
                        }
                    }

                }

                // The first condition always uses the possibly suffixed value. The second shares
                // the same operator, so with EQ both are exact matches.
                List<Restrict> restricts = new List<Restrict>()
                {
                    new Restrict(this.FilterColumn, input, op)
                };
                if (input2 != null)
                {
                    restricts.Add(new Restrict(this.FilterColumn, input2, op));
                }
                // Added as one OR entry even when it holds only one condition.
                newRestricts.Add(new ComplexRestrict(ComplexRestrict.OP_REL.OR, restricts));

            }
        }

        public override void ModifyColumns(FlavouredObjectCollection<Columns.ColumnDefinition, Columns.ColumnDefinition> columns)
        {
            base.ModifyColumns(columns);

            // Uses the raw posted value of the control, so any text sent by the browser adds the
            // filter column.
            if (this.AddColumnWhenNotEmpty && !string.IsNullOrEmpty(Request.Form[this.Regon.UniqueID]))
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
            return new List<string>() { Regon.ClientID };
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                return new Dictionary<string, object>
                {
                    {"value", Regon.JavaScriptValue}
                };
            }
        }

        public override void SetValue(Filter filter)
        {
            Regon.Text = (string)filter.Value;
        }

        #region Kontrolki
        private void BuildRegonControl()
        {
            // DefaultInput must be a string or null. In AutoRun mode the control is hidden and
            // AutoRunInput supplies the value.
            Regon = new KendoMaskedControl
            {
                ID = "_regon",
                Text = DefaultInput == null ? string.Empty : (string)DefaultInput,
                Visible = !AutoRun
            };

            // Mask and Pattern are set from _regonFieldType; an unlisted type leaves both unset on
            // the control.
            switch (this._regonFieldType)
            {
                case RegonFieldType.TeryterialUnit:
                    Regon.Mask = "999999999";
                    Regon.Pattern = "_________";
                    break;
                case RegonFieldType.ActivityIdentify:
                    Regon.Mask = "99999999999999";
                    Regon.Pattern = "______________";
                    break;
                case RegonFieldType.NonRemodeled:
                    Regon.Mask = "99999999999999";
                    Regon.Pattern = "_________00000";
                    break;
                default:
                    break;
            }
        }

        protected override void BuildControlTree()
        {
            this.BuildRegonControl();

            this.AddParsedSubObject(Regon);

            //Metoda<,, RenderControl zostanie przypisana do metody deleguj?cej
            this.SetRenderMethodDelegate(RenderControl);
        }

        /// <summary>
        /// Static because it only writes the first child, the control added in BuildControlTree.
        /// </summary>
        private static void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            parameterContainer.Controls[0].RenderControl(output);
        }
        #endregion Kontrolki
    }
}
