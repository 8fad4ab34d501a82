/*
 * Builds a list filter around a dictionary combo box. DoSetUpSpecific copies settings from the
 * flavour, and BuildControlTree then creates and configures the control from those settings.
 * UserInput returns either Guids or element names, depending on whether the filter column's type
 * is Guid or DictionaryReturnType. DoModifyQuery turns the current selection into one restriction.
 * Names and Ids are matched through the dictionary loader, using a per-instance cache of
 * Id-to-name pairs. Two PreRenderComplete handlers hooked in OnInit push values into the control
 * after the page's pre-render stage has finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Dictionaries.Enums;
using RentaRel.Framework.Formula.Impl.ReturnType;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    public class SdmDicListField : StandardField
    {
        /// <summary>
        /// Id-to-name pairs used by GetSelectedText when LocalizedValue is set; an entry here with
        /// the selected Id takes precedence over the cached element name.
        /// </summary>
        private readonly List<KeyValuePair<System.Guid, string>> _dictionaryElements = new List<KeyValuePair<System.Guid, string>>();
        /// <summary>
        /// Resolved once per instance from the DictionaryProvider obtained through ObjectBuilder;
        /// it loads the category or view whose elements feed every name/Id lookup.
        /// </summary>
        private readonly IDictionaryLoader _dictionaryLoader = ObjectBuilder.GetInstance<DictionaryProvider>().GetLoader();
        /// <summary>
        /// True when the filter column's type is Guid or DictionaryReturnType; it is set in
        /// InitializeControl and selects which getter UserInput uses.
        /// </summary>
        private bool _guidType;
        /// <summary>
        /// Value assigned through the UserInput setter; while it is non-null, it outranks the
        /// control's own selection in both getter paths.
        /// </summary>
        private object _userInput;
        private DictionaryComboBoxControl _dictionaryControl;
        private SdmDicListFieldSpecificFlavour _specificFlavour;
        /// <summary>
        /// Cache of element Id to name, filled lazily by GetEnabledListOptions.
        /// </summary>
        private Dictionary<System.Guid, string> _dictionaryValues;
        /// <summary>
        /// Operator for the single-select restriction only; multiselect always uses IN.
        /// </summary>
        public Restrict.OP CompareOperator { get; set; }

        public bool LocalizedValue { get; set; }

        /// <summary>
        /// Casts Flavour once and caches the result; if the flavour is of another type, the cast
        /// throws InvalidCastException.
        /// </summary>
        public SdmDicListFieldSpecificFlavour SpecificFlavour
        {
            get { return _specificFlavour ?? (_specificFlavour = (SdmDicListFieldSpecificFlavour)Flavour); }
        }

        [XmlAttribute]
        public System.Guid DictionaryId { get; set; } = System.Guid.Empty;

        [XmlAttribute]
        public string DictionaryName { get; set; } = string.Empty;

        [XmlAttribute]
        public System.Guid CategoryId { get; set; } = System.Guid.Empty;

        [XmlAttribute]
        public string CategoryName { get; set; } = string.Empty;

        public ComboBoxType ComboBoxType { get; set; }

		public SdmDicListField(StandardFieldFlavour ffFlavour) : base(ffFlavour)
		{
        }

        /// <summary>
        /// The check below dereferences _dictionaryControl, which is assigned only in
        /// InitializeControl, so the control tree must already be built here. A default is applied
        /// on the first load only when nothing is selected yet.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            Page.PreRenderComplete += Page_PreRenderComplete;

            if (!IsPostBack && DefaultInput != null && _dictionaryControl.InnerControl.SelectedValue == System.Guid.Empty)
            {
                Page.PreRenderComplete += SelectValueOnPreRenderComplete;
            }
        }

        /// <summary>
        /// Reapplies an array selection held in _userInput once pre-rendering is complete.
        /// </summary>
        private void Page_PreRenderComplete(object sender, System.EventArgs e)
        {
            if (_userInput is System.Guid[] input)
            {
                _dictionaryControl.InnerControl.SelectedValues = input;
            }
        }

        /// <summary>
        /// Resolution order: in AutoRun mode, the AutoRunInput text is matched to an element name.
        /// Otherwise an assigned UserInput wins, then a single selection. With zero or several
        /// selections, the whole Guid array is returned, even when empty. A resolved Guid.Empty
        /// becomes null.
        /// </summary>
        private object GetGuidValue()
        {
            var guidValue = System.Guid.Empty;
            if (AutoRun)
            {
                if (AutoRunInput != null)
                {
                    guidValue = GetSelectedValue(AutoRunInput.ToString());
                }
            }
            else
            {
                if (_userInput != null)
                {
                    guidValue = _userInput is System.Guid userGuid ? userGuid : GetSelectedValue(_userInput.ToString());
                }
                else if (_dictionaryControl.InnerControl.SelectedValues.Length == 1)
                {
                    guidValue = _dictionaryControl.InnerControl.SelectedValue;
                }
                else
                {
                    return _dictionaryControl.InnerControl.SelectedValues;
                }
            }

            if (guidValue != System.Guid.Empty)
                return guidValue;

            return null;
        }

        /// <summary>
        /// Returns text rather than Ids; an assigned Guid is turned into its element name, or null
        /// when no element has that Id.
        /// </summary>
        private object GetStringValue()
        {
            string sInputValue;

            if (AutoRun)
            {
                sInputValue = AutoRunInput?.ToString();
            }
            else
            {
                if (_userInput != null)
                    return _userInput is System.Guid userGuid ? GetPairForSelectedValue(GetEnabledListOptions(), userGuid).Value : _userInput;

                sInputValue = GetSelectedText();
                // GetSelectedText yields null when the selected Id matches no element. For
                // example, a dropdown on Guid.Empty with a default of "X" reports "X", unless the
                // flavour shows an empty entry.
                if (!SpecificFlavour.ShowEmptyValue && sInputValue == null && DefaultInput != null)
                {
                    sInputValue = DefaultInput.ToString();
                }
            }

			return ConvertUserInput(sInputValue);
        }

        /// <summary>
        /// Only the selected Ids are persisted; LoadFilterState restores them, and a state that is
        /// not a Guid array becomes null.
        /// </summary>
        public override object SaveFilterState()
        {
            return _dictionaryControl.InnerControl.SelectedValues;
        }

        public override void LoadFilterState(object state)
        {
            _dictionaryControl.InnerControl.SelectedValues = state as System.Guid[];
        }

        public override object UserInput
        {
            get
            {
                return !_guidType ? GetStringValue() : GetGuidValue();
            }
            set
            {
                // Any non-Guid value, including null, becomes Guid.Empty and clears the single
                // selection. _userInput then holds Guid.Empty, so the Guid getter reports null.
                var guidValue = value is System.Guid ? (System.Guid)value : System.Guid.Empty;
				_dictionaryControl.InnerControl.SelectedValue = guidValue;
                _userInput = guidValue;
            }
        }

		/// <summary>
		/// Input text is passed through unchanged, with no parsing.
		/// </summary>
		protected override object ConvertUserInput(string input)
		{
			return input;
        }

        /// <summary>
        /// Copies the flavour settings that InitializeControl and DoModifyQuery read later.
        /// </summary>
        protected override void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
            var specificFlavuor = (SdmDicListFieldSpecificFlavour)flavour;
            DictionaryId = specificFlavuor.DictionaryId;
            CategoryId = specificFlavuor.CategoryId;
            CompareOperator = specificFlavuor.CompareOperator;
            LocalizedValue = specificFlavuor.LocalizedValue;
            ComboBoxType = specificFlavuor.ComboBoxType;
        }

		/// <summary>
		/// Creates the combo box and makes it the first child, which RenderControl relies on when
		/// it renders Controls[0].
		/// </summary>
		protected override void BuildControlTree()
		{
            InitializeControl();
            AddParsedSubObject(_dictionaryControl);
            SetRenderMethodDelegate(RenderControl);
		}

		public override void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns)
        {
            // With no selection, no restriction is added and the query is not filtered by this
            // field.
            if (!_dictionaryControl.InnerControl.SelectedValues.Any()) return;

            // Guid and DictionaryReturnType columns are compared against Ids; any other column
            // type is compared against element names.
            var filterBindToGuidField = (System.Type.GetType(this.FilterColumn.DataType) == typeof(DictionaryReturnType)
                || System.Type.GetType(this.FilterColumn.DataType) == typeof(System.Guid));

            object FieldValue(System.Guid a_guidValue)
            {
                if (filterBindToGuidField)
                {
                    return a_guidValue;
                }
                else
                {
                    // An Id with no matching element leaves text null, so the restriction then
                    // compares against null.
                    GetEnabledListOptions().TryGetValue(a_guidValue, out var text);

                    return text;
                }
            }

            // Multiselect gives one IN restriction over the selected values, each sent as its own
            // parameter.
            newRestricts.Add(this.SpecificFlavour.Multiselect
                ? new Restrict(this.FilterColumn, _dictionaryControl.InnerControl.SelectedValues.Select(FieldValue).ToArray(), Restrict.OP.IN)
                : new Restrict(this.FilterColumn, FieldValue(_dictionaryControl.InnerControl.SelectedValue), this.CompareOperator));
		}

		/// <summary>
		/// Outside AutoRun, this is a client-side expression that reads the combo box's value. In
		/// AutoRun, the input is emitted as a quoted literal, or '' when absent.
		/// </summary>
		public override string JavaScriptInputValue
        {
            get
            {
				if (!AutoRun)
                {
					return "document.getElementById('" + _dictionaryControl.ClientID + "').value";
                }
                else
				{
					if (AutoRunInput != null)
						return string.Format("'{0}'", AutoRunInput.ToString());
					else
						return "''";
				}
			}
		}

		public override bool Validate(List<string> errors, List<string> warnings)
		{
            return true;
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>()
            {
                _dictionaryControl.ClientID
            };
        }

        /// <summary>
        /// Exposes the inner control's JavaScriptValue under the single key "value".
        /// </summary>
        public override Dictionary<string, object> JsonValue => new Dictionary<string, object>
        {
            {"value", _dictionaryControl.InnerControl.JavaScriptValue}
        };

        public override void SetValue(Filter filter)
        {
            System.Guid _ = System.Guid.Empty; //temporary variable required by "out" parameter
            // Multiselect expects filter.Value to be a string array. Single select wraps the
            // string, using an empty string when the filter or its value is null.
            var value = SpecificFlavour.Multiselect ? (string[])filter?.Value
                : new[] {(string)filter?.Value ?? string.Empty};
            // Where and Select run lazily, one element at a time, so Select reads the Guid that
            // TryParse just wrote for the same string. For example, ["abc", a valid Guid string]
            // yields one Guid. Unparsable strings are dropped, and a null array gives an empty
            // selection.
            _dictionaryControl.InnerControl.SelectedValues = (value?.Where(x => System.Guid.TryParse(x, out _))
                .Select(x => _).ToArray()) ?? new System.Guid[0];
        }

        /// <summary>
        /// With a default value, the base reset applies it; otherwise the selection is cleared to
        /// Guid.Empty.
        /// </summary>
        public override void Reset()
        {
            if (DefaultInput != null)
                base.Reset();
            else
                _dictionaryControl.InnerControl.SelectedValue = System.Guid.Empty;
        }

        /// <summary>
        /// Translates the default text into an Id by element name; an unmatched name selects
        /// Guid.Empty.
        /// </summary>
        private void SelectValueOnPreRenderComplete(object sender, System.EventArgs e)
        {
            _dictionaryControl.InnerControl.SelectedValue = GetSelectedValue(DefaultInput.ToString());
        }

        private void InitializeControl()
        {
            _guidType = System.Type.GetType(this.FilterColumn.DataType) == typeof(System.Guid)
                || System.Type.GetType(this.FilterColumn.DataType) == typeof(DictionaryReturnType);

			// View state is disabled for the control, and it is hidden in AutoRun mode, where
			// AutoRunInput supplies the value.
			_dictionaryControl = new DictionaryComboBoxControl
            {
                DictionaryStructure = DictionaryId,
                DictionaryCollection = CategoryId,
                ListEnableSearch = SpecificFlavour.SearchEnabled,
                DictCollectionDisplayMode = DictionaryCollectionDisplayMode.Category,
                DicObjectDisplayParam = DictionaryObjectDisplayParam.Name,
                CollapsedCollections = false,
                DisplayAttributes = string.Empty,
                SelectedView = System.Guid.Empty,
                ListNoScrollHeight = 200,
                DictComboBoxDisplayedObjectType = DictionaryControlObjectType.Element,
                DictComboBoxSelectableObjectType = DictionaryControlObjectType.Element,
                EnableViewState = false,
                Visible = !AutoRun
            };

            // Only these two types set a display mode; any other value leaves
            // DictComboBoxDisplayMode at the control's default.
            switch (ComboBoxType)
            {
                case ComboBoxType.Dropdown:
                {
                    _dictionaryControl.DictComboBoxDisplayMode = DictionaryComboBoxDisplayMode.DropdownList;
                    break;
                }

                case ComboBoxType.EditableComboBox:
                {
                    _dictionaryControl.DictComboBoxDisplayMode = DictionaryComboBoxDisplayMode.EditableCombo;
                    _dictionaryControl.Style.Add("text-align", "left");
                    break;
                }
            }

            _dictionaryControl.InnerControl.MultiSelect = SpecificFlavour.Multiselect;
            // Single-select controls get the additional entry with empty text, enabled or not by
            // the flavour's ShowEmptyValue.
            if (!SpecificFlavour.Multiselect)
            {
                _dictionaryControl.AdditionalLackText = string.Empty;
                _dictionaryControl.AdditionalLackData = SpecificFlavour.ShowEmptyValue;
            }
		}

		/// <summary>
		/// Renders only the first child, which is the combo box added in BuildControlTree.
		/// </summary>
		private static void RenderControl(HtmlTextWriter output, Control parameterContainer)
		{
            parameterContainer.Controls[0].RenderControl(output);
		}

        /// <summary>
        /// Loads the configured category first and falls back to a view with the same Id; when
        /// neither exists, the result is null.
        /// </summary>
        private IEnumerator<IDictionaryElement> GetDictionaryElements()
        {
            var dictionaryCollection = _dictionaryLoader.LoadCategory(DictionaryId, _dictionaryControl.DictionaryCollection) 
                ?? _dictionaryLoader.LoadView(DictionaryId, _dictionaryControl.DictionaryCollection);

            return dictionaryCollection?.GetAllElements(true);
        }

        private Dictionary<System.Guid, string> GetEnabledListOptions()
        {
            // An empty cache is rebuilt on every call, so a dictionary with no elements is
            // reloaded each time. Add throws if two elements share an Id.
            if (_dictionaryValues == null || _dictionaryValues.Count == 0)
            {
                _dictionaryValues = new Dictionary<System.Guid, string>();

                var dictionaryElements = GetDictionaryElements();
                while (dictionaryElements.MoveNext())
                {
                    _dictionaryValues.Add(dictionaryElements.Current.Id, dictionaryElements.Current.Name);
                }
            }

            return _dictionaryValues;
        }

        /// <summary>
        /// Maps an element name to its Id according to display mode. Dropdown mode uses the cached
        /// options. Editable combo mode enumerates the elements afresh and throws when the
        /// collection cannot be found. Empty text, an unmatched name or any other display mode
        /// yields Guid.Empty.
        /// </summary>
        private System.Guid GetSelectedValue(string selectedText)
		{
			if (string.IsNullOrEmpty(selectedText))
				return System.Guid.Empty;

		    if (_dictionaryControl.DictComboBoxDisplayMode == DictionaryComboBoxDisplayMode.DropdownList)
		    {
		        return GetPairForSelectedText(GetEnabledListOptions(), selectedText).Key;
		    }

		    if (_dictionaryControl.DictComboBoxDisplayMode == DictionaryComboBoxDisplayMode.EditableCombo)
		    {
                var dictionaryElements = GetDictionaryElements();
                if (dictionaryElements != null)
                {
                    while (dictionaryElements.MoveNext())
                        if (dictionaryElements.Current.Name == selectedText)
                            return dictionaryElements.Current.Id;
                }
                else
                {
                    throw new System.Exception(string.Format(ListsWeb.NieMoznaOdnalezcKategoriAniWidokuOIdentyfikatorze0,
                                                      _dictionaryControl.DictionaryCollection));
                }
		    }

		    return System.Guid.Empty;
		}

		/// <summary>
		/// Dropdown mode maps the selected Id to its name, or null when no element matches; other
		/// modes return whatever text the control holds.
		/// </summary>
		private string GetSelectedText()
		{
			if(_dictionaryControl.DictComboBoxDisplayMode == DictionaryComboBoxDisplayMode.DropdownList)
			{
				var id = _dictionaryControl.InnerControl.SelectedValue;
				var elements = this.GetEnabledListOptions();
				var returnPair = GetPairForSelectedValue(elements, id);

				if (LocalizedValue)
				{
					foreach (var pair in _dictionaryElements.Where(pair => pair.Key == returnPair.Key))
					{
						return pair.Value;
					}
				}

				return returnPair.Value;
			}
			else
				return _dictionaryControl.Text;

		}

		/// <summary>
		/// Returns the first pair whose name equals the text, in dictionary enumeration order, or a
		/// default pair of Guid.Empty and null.
		/// </summary>
		private static KeyValuePair<System.Guid, string> GetPairForSelectedText(Dictionary<System.Guid, string> collection, string selectedText)
		{
			KeyValuePair<System.Guid, string> pair;
			if (collection.Count != 0)
			{
				foreach (var kvp in collection.Where(kvp => kvp.Value == selectedText))
				{
					pair = kvp;
					return pair;
				}
			}

			pair = new KeyValuePair<System.Guid, string>();

			return pair;
		}
		/// <summary>
		/// Matches on Id instead of name; because keys are unique, at most one pair can match, and
		/// a miss gives Guid.Empty and null.
		/// </summary>
		private static KeyValuePair<System.Guid, string> GetPairForSelectedValue(Dictionary<System.Guid, string> collection, System.Guid selectedValue)
		{
			KeyValuePair<System.Guid, string> pair;
			if (collection.Count != 0)
			{
				foreach (var kvp in collection.Where(kvp => kvp.Key == selectedValue))
				{
					pair = kvp;
					return pair;
				}
			}

			pair = new KeyValuePair<System.Guid, string>();

			return pair;
		}
	}
}
