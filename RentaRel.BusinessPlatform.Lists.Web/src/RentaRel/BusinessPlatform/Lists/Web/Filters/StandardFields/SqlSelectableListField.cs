/*
 * Shows a filter as a combo box whose options come from a configured SQL query, and turns the
 * user's choice into query restrictions. DoSetUpSpecific copies the query, the text and value
 * column names, the operator and the wildcard mode from the specific flavour. BuildControlTree
 * creates the combo box, OnInit loads the rows through SetupFields (cached by the filled SQL text
 * when a timeout is set), and OnPreRender adds one option per row. The ParentId and
 * ParentVersionId setters rewrite Sql in place, so they must run before the rows are loaded.
 * DoModifyQuery makes one Restrict per selected value and joins several with OR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Xml.Serialization;
using AspxCommonInfrastructure.Common;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using RentaRel.Framework.Caching;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;


namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class SqlSelectableListField : StandardFieldWithPredefinedParameters
      , IFilterParent
    {
        public string Sql { get; set; }

        public string TextField { get; set; }

        public string ValueField { get; set; }

        public Restrict.OP Operator { get; set; }

        public WildcardSearchMode WildcardSearch { get; set; }

        /// <summary>
        /// True for every wildcard mode except None.
        /// </summary>
        public override bool UsedWildcard => WildcardSearch != WildcardSearchMode.None;

        /// <summary>
        /// Text/value pairs built from _items in SetupFields. While this is null, UserInput returns
        /// the raw selected strings instead of the row values.
        /// </summary>
        private List<ListItem> _listItems;
        private SqlSelectableListFieldSpecificFlavour _specificFlavour;

        /// <summary>
        /// The flavour is cast once and then kept. The cast throws if Flavour is not a
        /// SqlSelectableListFieldSpecificFlavour.
        /// </summary>
        public SqlSelectableListFieldSpecificFlavour SpecificFlavour => _specificFlavour ?? (_specificFlavour = ((SqlSelectableListFieldSpecificFlavour) Flavour));

        public SqlSelectableListField(StandardFieldFlavour ffFlavour) : base(ffFlavour) { }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Rows must be loaded here so that BindData and the first-row fallback in UserInput
            // have _items to read.
            SetupFields();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The combo box is created with view state off, so its options are added again on
            // every request.
            BindData();
        }

        protected void BindData()
        {
            // The empty option goes first, so it is at the top of the list.
            if (((StandardFlavourWithEmptyValue)SpecificFlavour).ShowEmptyValue)
            {
                _inputControl.AddOption(string.Empty, string.Empty);
            }

            var cultureInfo = CultureTools.GetCurrentCultureInfo();
            // Text and value are formatted with the current culture. For example, a decimal 1.5
            // becomes "1,5" under a culture whose decimal separator is a comma.
            foreach (DataRow row in _items.Rows)
            {
                _inputControl.AddOption(string.Format(cultureInfo, "{0}", row[TextField]),
                    string.Format(cultureInfo, "{0}", row[ValueField]));
            }
        }


        public override object SaveFilterState()
        {
            // The saved state is the array of selected strings. LoadFilterState accepts only a
            // string[]; any other state becomes null through the "as" cast.
            return _inputControl.SelectedValues;
        }

        public override void LoadFilterState(object state)
        {
            _inputControl.SelectedValues = state as string[];
        }

        public override void SetKeywordValue(IDictionary htParams)
        {
            // Each setter replaces its placeholders in Sql as soon as it gets a non-null value.
            ParentId = htParams["ParentId"];
            ParentVersionId = htParams["ParentVersionID"];
        }

        public override object UserInput
        {
            get
            {
                object[] result;
                // Selected strings are mapped back to the original row values, so their types are
                // kept. The result follows row order, not selection order.
                if (_listItems == null)
                {
                    result = _inputControl.SelectedValues;
                }
                else
                {
                    // A selected "5" matches a row whose value is the integer 5 through ToString,
                    // and the boxed 5 is returned.
                    result = _listItems.Where(item => item.Value != null && _inputControl.SelectedValues.Any(sv => sv == item.Value.ToString())).Select(item => item.Value).ToArray();
                }

                // When nothing real is selected and no empty option is offered, the first row's
                // value is used. A field without an empty option therefore yields a value whenever
                // the query returns rows.
                if (result == null || result.Length == 0 || (result.Length == 1 && result.First().ToString() == string.Empty))
                {
                    if (!((StandardFlavourWithEmptyValue)SpecificFlavour).ShowEmptyValue)
                    {
                        if (_items.Rows.OfType<DataRow>().FirstOrDefault() is { } firstRow)
                        {
                            result = new object[] { firstRow[ValueField] };
                        }
                    }
                }

                // Wildcarding turns every value into a string.
                if (WildcardSearch != WildcardSearchMode.None)
                {
                    result = result.Select(DoWildcard).ToArray();
                }

                // Only the first value is returned, even when multiselect is on.
                return result.FirstOrDefault();
            }
            set
            {
                // The value is cast to string; ConvertUserInput turns null into an empty string.
                _inputControl.SelectedValue = (string)ConvertUserInput((string)value);
            }
        }

        /// <summary>
        /// Adds % signs according to WildcardSearch. For example, "abc" becomes "abc%" with
        /// StartsWith, "%abc" with EndsWith and "%abc%" with WholeWord.
        /// </summary>
        private string DoWildcard(object value)
        {
            switch (WildcardSearch)
            {
                case WildcardSearchMode.EndsWith:
                    return "%" + value?.ToString();
                case WildcardSearchMode.StartsWith:
                    return value?.ToString() + "%";
                case WildcardSearchMode.WholeWord:
                    return "%" + value + "%";
                default:
                    return value?.ToString();
            }
        }

        protected override object ConvertUserInput(string input)
        {
            // Null becomes an empty string, so DefaultInput and SelectedValue never receive null
            // through this conversion.
            return input ?? string.Empty;
        }

        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            var specificFlavour = SpecificFlavour;
            Sql = specificFlavour.Sql;
            TextField = specificFlavour.TextField;
            ValueField = specificFlavour.ValueField;
            Operator = specificFlavour.Operator;
            WildcardSearch = specificFlavour.WildcardSearch;
        }


        /// <summary>
        /// The combo box created in BuildControlInput. It is the only child control, and
        /// RenderControl relies on that.
        /// </summary>
        private KendoStringComboBoxControl _inputControl;
        private object _parentID;
        private object _parentVersionID;
        /// <summary>
        /// The raw rows returned by the query; SetupFields fills it.
        /// </summary>
        private DataTable _items;

        private void BuildControlInput()
        {
            // The initial selection comes from DefaultInput, with an empty string when there is no
            // default.
            _inputControl = new KendoStringComboBoxControl()
            {
                MaxOptionHeight = 200,
                Width = new System.Web.UI.WebControls.Unit("100%"),
                EnableViewState = false,

                EnableSearch = true,
                SelectedValue = DefaultInput?.ToString() ?? string.Empty,
                MultiSelect = ((StandardFlavourWithEmptyValue)SpecificFlavour).Multiselect
            };
        }
        protected override void BuildControlTree()
        {
            BuildControlInput();
            AddParsedSubObject(_inputControl);
            // The render delegate outputs only the combo box.
            SetRenderMethodDelegate(RenderControl);
        }

        private static void RenderControl(HtmlTextWriter output, Control parameterContainer)
        {
            // Controls[0] is the combo box added in BuildControlTree.
            parameterContainer.Controls[0].RenderControl(output);
        }

        public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            // With no selection, no restriction is added.
            if (!_inputControl.SelectedValues.Any())
            {
                return;
            }

            var parameterRestricts = new List<Restrict>();
            var yes = RentaRel.BusinessPlatform.Application.Contracts.Localization.Yes;
            var no = RentaRel.BusinessPlatform.Application.Contracts.Localization.No;
            foreach (var value in _inputControl.SelectedValues)
            {
                // The trimmed text is used only to skip blank entries such as "%%" and to match
                // boolean words. The untrimmed value still goes into the parameter.
                var searchKeyword = value.Trim('%');
                if (searchKeyword.Length > 0)
                {
                    // For a boolean column with EQUALS or NOT_EQUALS, the fixed literals, the
                    // localized Yes text or "1" give 1, and the matching No literals or "0" give
                    // 0. Any other word adds nothing, and "continue" skips the generic path.
                    if (Type.GetType(m_fflavour.Column.DataType) == typeof (bool))
                    {
                        if (Operator == Restrict.OP.EQUALS || Operator == Restrict.OP.NOT_EQUALS)
                        {
                            if (searchKeyword.Equals("Tak", StringComparison.CurrentCultureIgnoreCase) ||
                                searchKeyword.Equals("True", StringComparison.CurrentCultureIgnoreCase) ||
                                searchKeyword.Equals(yes, StringComparison.CurrentCultureIgnoreCase) ||
                                searchKeyword.Equals("1"))
                            {
                                parameterRestricts.Add(new Restrict(FilterColumn, 1, Operator));
                            }
                            else if (searchKeyword.Equals("Nie", StringComparison.CurrentCultureIgnoreCase) ||
                                     searchKeyword.Equals("False", StringComparison.CurrentCultureIgnoreCase) ||
                                     searchKeyword.Equals(no, StringComparison.CurrentCultureIgnoreCase) ||
                                     searchKeyword.Equals("0"))
                            {
                                parameterRestricts.Add(new Restrict(FilterColumn, 0, Operator));
                            }
                            continue;
                        }
                    }

                    object parameterValue;
                    // The wildcard is added to the untrimmed value. For example, "abc" becomes
                    // "%abc%" with WholeWord, and a value that already has % gets another one.
                    switch (WildcardSearch)
                    {
                        case WildcardSearchMode.StartsWith:
                            parameterValue = value + "%";
                            break;
                        case WildcardSearchMode.WholeWord:
                            parameterValue = "%" + value + "%";
                            break;
                        case WildcardSearchMode.EndsWith:
                            parameterValue = "%" + value;
                            break;
                        default:
                            parameterValue = value;
                            break;
                    }
                    parameterRestricts.Add(new Restrict(FilterColumn, parameterValue, Operator));
                }
            }
            // One restriction is added as it is. Several are wrapped in an OR ComplexRestrict; for
            // example, A and B give (column op A) OR (column op B).
            if (parameterRestricts.Any())
            {
                if (parameterRestricts.Count == 1)
                {
                    newRestricts.Add(parameterRestricts.First());
                }
                else
                {
                    newRestricts.Add(new ComplexRestrict(ComplexRestrict.OP_REL.OR, parameterRestricts));
                }
            }
        }

        public override string JavaScriptInputValue
        {
            get
            {
                // Without autorun, the script reads the element's value on the client. With
                // autorun, AutoRunInput is written into the script between single quotes.
                if (!AutoRun)
                {
                    return "document.getElementById('" + _inputControl.ClientID + "').value";
                }
                return AutoRunInput != null ? "'" + AutoRunInput + "'" : "''";
            }
        }

        public override bool Validate(List<string> errors, List<string> warnings)
        {
            // This field never reports validation errors.
            return true;
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>() { _inputControl.ClientID };
        }

        public override Dictionary<string, object> JsonValue => new Dictionary<string, object>()
        {
            { "value", _inputControl.JavaScriptValue }
        };

        public override void SetValue(Filter filter)
        {
            // A single string value is wrapped in a one-element array. The rows are then reloaded
            // so _listItems matches the current Sql.
            _inputControl.SelectedValues = (filter.Value as string[]) ?? new string[] { (string)filter.Value };
            SetupFields();
        }

        void SetupFields()
        {
            _items = GetDataFromCache();
            // Null text becomes an empty string. The value is kept as its original object so
            // UserInput can return it unchanged.
            _listItems = _items.Rows.OfType<DataRow>().Select(row => new ListItem((row[TextField] ?? string.Empty).ToString(), row[ValueField])).ToList();
        }

        [XmlElement("ParentID")]
        public object ParentId
        {
            get
            {
                return _parentID;
            }
            set
            {
                _parentID = value;
                if (value != null)
                {
                    // The replacement changes Sql itself, so a later set finds no placeholder
                    // left. Both placeholder spellings are replaced with the value's ToString.
                    Sql = Sql.Replace("@Parent", value.ToString());
                    Sql = Sql.Replace("@Nadrz\u0119dny", value.ToString());
                }
            }
        }

        [XmlElement("ParentVersionID")]
        public object ParentVersionId
        {
            get
            {
                return _parentVersionID;
            }
            set
            {
                _parentVersionID = value;
                if (value != null)
                {
                    // The value is cast to string here, while ParentId uses ToString. A value of
                    // another type throws InvalidCastException.
                    Sql = Sql.Replace("@Version", (string)value);
                    Sql = Sql.Replace("@Wersja", (string)value);
                }
            }
        }

        private DataTable GetDataFromCache()
        {
            // Any remaining predefined parameters are filled. Ids that are not set fall back to
            // the filter controller's ids.
            var sqlQuery = FillPredefinedParameters(Sql, ParentId, ParentVersionId);

            // A CacheTimeout of 0 skips the cache and runs the query every time.
            if (SpecificFlavour.CacheTimeout == 0)
            {
                return GetData(sqlQuery);
            }

            // The filled SQL text is the cache key, so each distinct parent id gets its own entry,
            // which is kept for CacheTimeout minutes.
            DataTable data = ApplicationCache.Get<DataTable>(sqlQuery);
            if (data == null)
            {
                data = GetData(sqlQuery);
                ApplicationCache.Insert(sqlQuery, data, TimeSpan.FromMinutes(SpecificFlavour.CacheTimeout), TimeSpan.Zero);
            }

            return data;
        }

        private DataTable GetData(string sqlQuery)
        {
            var cmd = new System.Data.SqlClient.SqlCommand(sqlQuery);
            try
            {
                // The query runs against the data context named "LIST_CONTEXT_NAME".
                return DataContext.Current("LIST_CONTEXT_NAME").LoadDataTable(cmd);
            }
            catch (Exception e)
            {
                DataLoaderHelper.LogSqlException(e, cmd);
                // The command is logged with the exception, and the exception is rethrown with its
                // original stack.
                throw;
            }
        }
    }
}
