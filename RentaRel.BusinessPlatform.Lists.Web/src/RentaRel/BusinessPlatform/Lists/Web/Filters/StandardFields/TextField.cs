/*
 * Turns text typed into a Kendo box, or an auto-run value, into a query restriction on the filter
 * column. DoSetUpSpecific reads the flavour to set the input type, length limits, compare operator
 * and wildcard mode. BuildControlTree then creates a plain or decimal box filled with the default
 * input. UserInput truncates the text, escapes and wraps it for LIKE, and converts it through
 * InputType. DoModifyQuery builds the Restrict from that result, and Validate checks the raw text
 * against the column's CLR data type. SetKeywordValue stores the parent id and version, and each
 * assignment refills the predefined parameters in the box text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using RentaRel.Framework.UserMessages;

using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Lists.Filters.ConditionedFilter.Interfaces;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class TextField : StandardField, IFilterParent
    {
        /// <summary>
        /// Keys read from the dictionary passed to SetKeywordValue.
        /// </summary>
        private const string ParentID = "ParentId";
        private const string ParentVersionID = "ParentVersionID";

        #region Fields

        /// <summary>
        /// Set by the UserInput getter when input exceeds 7998 characters. Validate reports it only
        /// after UserInput has been read on this instance.
        /// </summary>
        private bool _isValueToLong;

        /// <summary>
        /// Either a KendoTextBoxControl or a KendoDecimalControl, built by BuildControlm_tbInput.
        /// It is null before BuildControlTree, and Text, Validate and the parent setters all
        /// dereference it.
        /// </summary>
        protected KendoTextBoxControl TextBoxControl;

        #endregion


        /// <summary>
        /// When true, ModifyColumns adds the filter column to the result columns if the posted text
        /// is not empty.
        /// </summary>
        public bool AddColumnWhenNotEmpty { get; set; }

        private WildcardSearchMode _wildcardSearch;

        public WildcardSearchMode WildcardSearch
        {
            get { return _wildcardSearch; }
            // Turning wildcards on switches the operator to LIKE only if CompareOperator was never
            // assigned. DoSetUpSpecific assigns CompareOperator first, so there the flavour's
            // operator is kept.
            set
            {
                _wildcardSearch = value;
                if (_wildcardSearch != WildcardSearchMode.Disabled && !_compareOperatorIsSet)
                {
                    this.CompareOperator = QueryAbstraction.Restrict.OP.LIKE;
                }
            }
        }

        public override bool UsedWildcard
        {
            get { return this.WildcardSearch != WildcardSearchMode.Disabled; }
        }

        public int MaximumLength { get; set; }
        public int MinimumLength { get; set; }

        /// <summary>
        /// Records whether the CompareOperator setter has ever run, so the WildcardSearch setter
        /// does not override an explicit operator.
        /// </summary>
        private bool _compareOperatorIsSet = false;

        public QueryAbstraction.Restrict.OP CompareOperator
        {
            get { return _compareOperator; }
            set
            {
                _compareOperatorIsSet = true;
                _compareOperator = value;
            }
        }

        public InputTypeDef InputType { get; set; }

        /// <summary>
        /// On by default; when false, or when InputType is null, ConvertUserInput passes the text
        /// through unchanged.
        /// </summary>
        public bool ConvertToInputType { get; set; } = true;

        public string Text
        {
            get { return TextBoxControl.Text; }
            set { TextBoxControl.Text = value; }
        }

        public TextField(StandardFieldFlavour ffFlavour)
            : base(ffFlavour)
        {
        }

        public override string JavaScriptInputValue
        {
            // When the field is shown, this is a browser expression that reads the box. In
            // auto-run mode it is AutoRunInput wrapped in single quotes, or an empty literal when
            // there is none.
            get
            {
                if (!AutoRun)
                {
                    return "document.getElementById('" + this.TextBoxControl.ClientID + "').value";
                }
                else if(AutoRunInput != null)
                {
                    return $"'{AutoRunInput.ToString()}'";
                }
                
                return "''";
            }
        }

        public override object SaveFilterState()
        {
            return SaveFilterState(this.TextBoxControl.Text);
        }

        public override bool Validate(List<string> errors, List<string> warnings)
        {
            // Checks run only for non-empty text on a shown field with an error list; anything
            // else passes.
            if (!string.IsNullOrEmpty(TextBoxControl.Text) && !AutoRun && errors != null)
            {
                var dataType = Type.GetType(m_fflavour.Column.DataType);
                var userInput = TextBoxControl.Text.Trim();
                // Over-long input shortens the box to 7998 characters, adds a warning and fails
                // once.
                if (_isValueToLong)
                {
                    warnings.Add(string.Format(ListsWeb.WartoscFiltra0Przekracza7998znakowIZostanieSkrocona,
                        GetTitle()));
                    TextBoxControl.Text = userInput.Substring(0, 7998);
                    return false;
                }

                var yes = Localization.Yes;
                var no = Localization.No;

                // Boolean columns accept the listed words, the localized Yes and No
                // (case-insensitive in the current culture), and exactly "1" or "0".
                if (dataType == typeof(bool))
                {
                    if (userInput.Equals("Tak", StringComparison.CurrentCultureIgnoreCase) ||
                        userInput.Equals("Nie", StringComparison.CurrentCultureIgnoreCase) ||
                        userInput.Equals("True", StringComparison.CurrentCultureIgnoreCase) ||
                        userInput.Equals("False", StringComparison.CurrentCultureIgnoreCase) ||
                        userInput.Equals(yes, StringComparison.CurrentCultureIgnoreCase) ||
                        userInput.Equals(no, StringComparison.CurrentCultureIgnoreCase) ||
                        userInput.Equals("1") || userInput.Equals("0")) return true;
                    errors.Add(string.Format(Localization.AnErrorOccurredInField0ValueShouldBelongToSetYesNoTrueFalseOr10, GetTitle()));
                    return false;
                }

                if (dataType == typeof(int))
                {
                    // Integer columns must parse as Int32, and the error message quotes the full
                    // Int32 range.
                    if (Int32.TryParse(userInput, out _)) return true;
                    errors.Add(string.Format(Localization.AnErrorOccurredInField0ValueShouldBelongToSetFrom1To2,
                        GetTitle(), Int32.MinValue, Int32.MaxValue));
                    return false;
                }

                if (dataType == typeof(long))
                {
                    if (Int64.TryParse(userInput, out _)) return true;
                    errors.Add(string.Format(Localization.AnErrorOccurredInField0ValueShouldBelongToSetFrom1To2,
                        GetTitle(), Int64.MinValue, Int64.MaxValue));


                    return false;
                }

                // DateTime columns use a pattern check for LIKE and NOT_LIKE, and a full parse for
                // other operators.
                if (dataType == typeof(DateTime))
                {
                    if (CompareOperator == Restrict.OP.LIKE || CompareOperator == Restrict.OP.NOT_LIKE)
                    {
                        if (!Regex.IsMatch(userInput, @"([0-9]|:|-)*",
                            RegexOptions.IgnorePatternWhitespace))
                        {
                            errors.Add(
                                string.Format(Localization.AnErrorOccurredInField0InvalidDate, GetTitle()));
                            return false;
                        }
                    }
                    else
                    {
                        DateTime tempDT;
                        if (!DateTime.TryParse(userInput, out tempDT))
                        {
                            errors.Add(
                                string.Format(Localization.AnErrorOccurredInField0InvalidDate,
                                    GetTitle()));
                            return false;
                        }
                        

                        // SqlDateTime.MinValue is the SQL Server datetime lower bound (1 January
                        // 1753), so "1700-05-01" parses here but is rejected.
                        if (tempDT < SqlDateTime.MinValue)
                        {
                            errors.Add(
                                string.Format(
                                    Localization.AnErrorOccurredInField0DateMustBeEarlierThan01011753,
                                    GetTitle()));
                            return false;
                        }
                    }
                }
            }

            // Column types not checked above, such as string, always pass.
            return true;
        }

        public override object UserInput
        {
            get
            {
                string input;
                
                if (AutoRun)
                {
                    // In auto-run mode the stored input is filled with ParentId and
                    // ParentVersionId; a null AutoRunInput yields no restriction.
                    input = AutoRunInput == null ? null : ModifiedInput(AutoRunInput.ToString());
                }
                else
                {
                    input = TextBoxControl.Text;
                }

                if (string.IsNullOrEmpty(input))
                {
                    return null;
                }

                // Example: an 8000-character input keeps its first 7998 characters and sets
                // _isValueToLong.
                if (input.Length > 7998)
                {
                    _isValueToLong = true;
                    input = input.Substring(0, 7998);
                }

                if (this.WildcardSearch != WildcardSearchMode.Disabled)
                {
                    // This escapes LIKE metacharacters so they match literally. "[" is replaced
                    // first, because doing it later would re-escape the brackets added for % and
                    // _. Example: "50%_a" becomes "50[%][_]a", which Contains wraps as
                    // "%50[%][_]a%".
                    input = input.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]").Trim();
                    // The mode decides where % is added; a mode not listed leaves the escaped text
                    // without wildcards.
                    switch (this.WildcardSearch)
                    {
                        case WildcardSearchMode.Starts:
                            input = "%" + input;
                            break;
                        case WildcardSearchMode.End:
                            input = input + "%";
                            break;
                        case WildcardSearchMode.Contains:
                            input = "%" + input + "%";
                            break;
                    }
                }

                // Without wildcards this Trim is the only trimming; the result then goes through
                // InputType conversion.
                return ConvertUserInput(input.Trim());
            }
            // The setter trims the value; a non-string value throws InvalidCastException from the
            // cast.
            set { TextBoxControl.Text = ((string)value)?.Trim(); }
        }

        protected override object ConvertUserInput(string input)
        {
            // Returns the raw string when conversion is off or no input type was configured.
            if (!this.ConvertToInputType || this.InputType == null)
            {
                return input;
            }
            return this.InputType.ConvertValue(input);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // MaxLength is applied only when positive, so 0 leaves the box unlimited.
            if (this.MaximumLength > 0)
            {
                TextBoxControl.MaxLength = this.MaximumLength;
            }
        }

        public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            // Reading UserInput here may set _isValueToLong as a side effect; null input adds no
            // restriction.
            var input = this.UserInput;
            if (input != null)
            {

                var dataType = Type.GetType(m_fflavour.Column.DataType);
                if (dataType == typeof(bool))
                {
                    // For boolean columns under LIKE or NOT_LIKE, the % signs are stripped and a
                    // listed true word or "1" becomes 1, while a false word or "0" becomes 0.
                    // Other text keeps its wildcard string.
                    if (this.CompareOperator == Restrict.OP.LIKE || this.CompareOperator == Restrict.OP.NOT_LIKE)
                    {
                        var test = (input as string).Trim('%');
                        if (test.Equals("Tak", StringComparison.CurrentCultureIgnoreCase) ||
                            test.Equals("True", StringComparison.CurrentCultureIgnoreCase) || test.Equals("1"))
                        {
                            input = 1;
                        }
                        else if (test.Equals("Nie", StringComparison.CurrentCultureIgnoreCase) ||
                                 test.Equals("False", StringComparison.CurrentCultureIgnoreCase) || test.Equals("0"))
                        {
                            input = 0;
                        }
                    }
                }

                var newRestrict = new Restrict(FilterColumn, input, CompareOperator);

                // EQ is widened to "column = value OR column IS NULL", so rows with a NULL column
                // also match. Example: "abc" gives column = 'abc' OR column IS NULL.
                if (this.CompareOperator == Restrict.OP.EQ)
                {
                    var newRestricts2 = new List<Restrict>();
                    newRestricts2.Add(newRestrict);
                    newRestricts2.Add(new Restrict(FilterColumn, null, Restrict.OP.IS_NULL));

                    newRestricts.Add(new ComplexRestrict(QueryAbstraction.ComplexRestrict.OP_REL.OR, newRestricts2));
                }
                else
                {
                    newRestricts.Add(newRestrict);
                }
            }
        }

        public override void ModifyColumns(FlavouredObjectCollection<ColumnDefinition, ColumnDefinition> columns)
        {
            base.ModifyColumns(columns);
            if (AddColumnWhenNotEmpty)
            {
                // Reads the posted form value by UniqueID, not TextBoxControl.Text.
                if (!string.IsNullOrEmpty(Request.Form[TextBoxControl.UniqueID]))
                {
                    WebColumnDefinition columnDefinition = new WebColumnDefinition() { Column = this.FilterColumn };

                    columns.Add(columnDefinition);
                }
            }
        }

        public override void SetKeywordValue(IDictionary htParams)
        {
            // Without a default input there is nothing to fill, so the parent values are not
            // stored.
            if (DefaultInput == null)
            {
                return;
            }

            // Each setter refills the box text. The first fill runs with ParentVersionId still
            // holding its earlier value, and the second fill uses both new values.
            ParentId = htParams[ParentID];
            ParentVersionId = htParams[ParentVersionID];
        }

        public override void Reset()
        {
            // Restores the box to DefaultInput, or empty when there is none.
            SetValue();
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>{this.TextBoxControl.ClientID};
        }

        public override Dictionary<string, object> JsonValue
        {
            get
            {
                return new Dictionary<string, object>{{ "value", this.TextBoxControl.JavaScriptValue}};
            }
        }

        public override void SetValue(Filter filter)
        {
            // The cast throws if the value is not a string; a null value is assigned as is.
            TextBoxControl.Text = (string)filter.Value;
        }

        #region Controls Building

        /// <summary>
        /// Builds the box from the flavour: a KendoDecimalControl for the Decimal input type,
        /// otherwise a plain text box. 10 and 19 equal the number of digits in int.MaxValue and
        /// long.MaxValue. Other column types get 26 and the flavour's precision, or 26 when it has
        /// none.
        /// </summary>
        private void BuildControlm_tbInput()
        {
            var temp = (TextFieldSpecificFlavour)this.m_fflavour;
            var inputType = temp.InputType;
            var dataType = Type.GetType(this.m_fflavour.Column.DataType);
            if (inputType == RentaRel.BusinessPlatform.Lists.Filters.StandardFields.InputType.Decimal)
            {
                var decimalInput = new KendoDecimalControl();
                this.TextBoxControl = decimalInput;
                if (dataType == typeof(int))
                {
                    decimalInput.MaxScale = 10;
                    decimalInput.DecimalPrecision = 0;
                }
                else if (dataType == typeof(long))
                {
                    decimalInput.MaxScale = 19;
                    decimalInput.DecimalPrecision = 0;
                }
                else
                {
                    decimalInput.MaxScale = 26;
                    decimalInput.DecimalPrecision = temp.DecimalPrecision ?? 26;
                }
            }
            else
            {
                this.TextBoxControl = new KendoTextBoxControl();
            }
            
            
            this.TextBoxControl.CssClass = InputFieldCssClass;
            // View state is off for the box; SetValue below fills it with the default input every
            // time the tree is built.
            this.TextBoxControl.EnableViewState = false;

            this.TextBoxControl.Width = Unit.Percentage(Width);
            this.TextBoxControl.ID = "TextBoxControl";

            SetValue();

            //Visiblity Handler
            this.TextBoxControl.Visible = !AutoRun;
        }

        protected override void BuildControlTree()
        {
            this.BuildControlm_tbInput();
            
            this.AddParsedSubObject(this.TextBoxControl);

            this.SetRenderMethodDelegate(RenderControl);
        }


        /// <summary>
        /// Renders only the first child, which is the box added by BuildControlTree.
        /// </summary>
        private static void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            parameterContainer.Controls[0].RenderControl(output);
        }

        private void SetValue()
        {
            this.TextBoxControl.Text = this.DefaultInput?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Fills predefined parameters in the given text with the current ParentId and
        /// ParentVersionId; the last argument is passed as false.
        /// </summary>
        private string ModifiedInput(string input)
        {
            return this.PredefinedParameters.Fill(input,ParentId,ParentVersionId,false);
        }

        /// <summary>
        /// Rewrites the box text in place; both parent setters call this, so the box must already
        /// exist.
        /// </summary>
        private void ModifiedInput()
        {
            this.Text = ModifiedInput(this.Text);
        }
        private object _parentId;
        private QueryAbstraction.Restrict.OP _compareOperator;


        public object ParentId
        {
            get { return this._parentId; }
            set
            {
                this._parentId = value;
                this.ModifiedInput();
            }
        }

        private object _parentVersionId;

        public object ParentVersionId
        {
            get { return this._parentVersionId; }
            set
            {
                this._parentVersionId = value;
                this.ModifiedInput();
            }
        }
        #endregion


        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            // The cast throws InvalidCastException for any other flavour type.
            var textFormFlavour = (TextFieldSpecificFlavour)flavour;
            this.ConvertToInputType = textFormFlavour.ConvertToInputType;
            this.AddColumnWhenNotEmpty = textFormFlavour.AddColumnWhenNotEmpty;
            this.MaximumLength = textFormFlavour.MaximumLength;
            this.MinimumLength = textFormFlavour.MinimumLength;
            // A delegate-based input type takes precedence over a custom-validator one.
            if (textFormFlavour.DelegateBasedInputType != null)
            {
                this.InputType = InputTypeDef.Create(textFormFlavour.DelegateBasedInputType);
            }
            else if (textFormFlavour.CustomValidatorBasedInputType != null)
            {
                this.InputType = InputTypeDef.Create(textFormFlavour.CustomValidatorBasedInputType);
            }
            // With neither set, the type is built from the flavour's input type, lengths and
            // whether wildcards are on. With a custom one and PreserveInputTypeValidation, that
            // type-based definition is added to it through Specify.
            if (textFormFlavour.CustomValidatorBasedInputType == null && textFormFlavour.DelegateBasedInputType == null)
            {
                this.InputType = InputTypeDef.Create(new TypeBasedCreationArgs(textFormFlavour.InputType,
                        textFormFlavour.MinimumLength, textFormFlavour.MaximumLength,
                        textFormFlavour.WildcardSearch != WildcardSearchMode.Disabled));
            }
            else if (textFormFlavour.PreserveInputTypeValidation)
            {
                this.InputType.Specify(
                    InputTypeDef.Create(new TypeBasedCreationArgs(textFormFlavour.InputType,
                        textFormFlavour.MinimumLength, textFormFlavour.MaximumLength,
                        textFormFlavour.WildcardSearch != WildcardSearchMode.Disabled)));
            }

            // Assigned before WildcardSearch, so the wildcard setter sees _compareOperatorIsSet
            // and keeps this operator.
            this.CompareOperator = textFormFlavour.CompareOperator;
            this.WildcardSearch = textFormFlavour.WildcardSearch;
        }
    }


}
