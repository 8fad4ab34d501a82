/*
 * Base class for list filter fields: it holds the flavour and the title, size, style, default
 * value and autorun settings read from it. InitializeFilter runs PreSetUp, then the subclass hooks
 * DoSetUpSpecific, BuildControlTree and DoSetUpAfterBuildingControlTree in that order. ModifyQuery
 * handles the IS_NULL and IS_NOT_NULL keyword defaults itself and otherwise calls the subclass's
 * DoModifyQuery. Rendering wraps the subclass's output in a div with the l-filter class, and
 * filter state is saved as text with % signs removed. StandardFieldWithPredefinedParameters adds
 * filling of parent id and version into SQL text, with the filter controller's ids as fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Common.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Formula;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using RentaRel.Framework.Formula;
using RentaRel.Framework.UserMessages;
using Size = RentaRel.BusinessPlatform.Lists.Filters.Interfaces.Size;
using System.Data;
using Newtonsoft.Json;

using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;


namespace RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields
{
    /// <summary>
    /// Field
    /// </summary>
    public abstract class StandardField : UserControl, IFilterField, IFieldRenderDataProvider
    {
        /// <summary>
        /// Mapy wartosci keyword do OP
        /// </summary>
        static readonly Dictionary<string, Restrict.OP> Mappings = new Dictionary<string, Restrict.OP>
        {
            {"IS_NULL_DEFAULT_VALUE", Restrict.OP.IS_NULL},
            {"IS_NOT_NULL_DEFAULT_VALUE", Restrict.OP.IS_NOT_NULL}
        };

        /// <summary>
        /// Flavoura
        /// </summary>
        protected StandardFieldFlavour m_fflavour;

        /// <summary>
        /// Zwraca/Ustawia input użytkownika.
        /// </summary>
        public abstract object UserInput { get; set; }

        /// <summary>
        /// Metoda konwertujaca wejście użytkownika na wartosc odpowiedniego typu
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        protected abstract object ConvertUserInput(string input);

        /// <summary>
        /// Metoda kreujaca tree controli - najistotniejsza metoda pola - tworzy pole w postaci GUI
        /// </summary>
        protected abstract void BuildControlTree();

        /// <summary>
        /// Modyfikuje podane kryteria.
        /// </summary>
        /// <param name="newRestricts">Lista istniejących kryteriów.</param>
        /// <param name="columns">Lista kolumn na raporcie</param>
        public abstract void DoModifyQuery(List<Restrict> newRestricts, List<IColumn> columns);

        /// <summary>
        /// JavaScript string that returns valuse of field for java script functions
        /// </summary>
        public abstract string JavaScriptInputValue { get; }

        /// <summary>
        /// Validate user input
        /// </summary>
        /// <param name="errors">List of errors</param>
        /// <param name="warnings">List of warnings</param>
        /// <returns>true if no validation error occured</returns>
        public abstract bool Validate(List<string> errors, List<string> warnings);

        /// <summary>
        /// Zwraca/Ustawia widoczność filtra. 
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// Zwraca nazwę filtra.
        /// </summary>
        public string FilterName { get; set; }

        /// <summary>
        /// A new WebExecutionContext bound to the current Page is created on every read.
        /// </summary>
        public DynamicContext DynamicContext => new WebExecutionContext
        {
            CurrentPage = Page
        };

        /// <summary>
        /// Zwraca konfigurację filtrów.
        /// </summary>
        public FormulaConfiguration Configuration { get; private set; }

        /// <summary>
        /// Fills the parent's id and version in a filter's text.
        /// </summary>
        protected PredefinedParameters PredefinedParameters { get; } = new PredefinedParameters();

        /// <summary>
        /// Zwraca kolumnę filtra.
        /// </summary>
        public IColumn FilterColumn { get; set; }

        /// <summary>
        /// Ustawia lub zwraca styl dla komórki 'opis' filtra.
        /// </summary>
        public string LabelCellCssClass { get; set; }

        /// <summary>
        /// Ustawia styl dla komórki edytorskiej filtra.
        /// </summary>
        public string InputCellCssClass { get; set; }

        /// <summary>
        /// Ustawia styl dla podstawowej komórki (opisu i edytorskiej) filtra.
        /// </summary>
        public string InputFieldCssClass { get; set; }

        /// <summary>
        /// Width 0 means "not set". Reading it returns 100, so an explicit 0 can never be returned.
        /// </summary>
        private const int WIDTH_DEFAULT_VALUE = 100;
        private int m_nWidth;

        /// <summary>
        /// Zwraca szerokość kolumny filtra.
        /// </summary>
        public int Width
        {
            get
            {
                if (m_nWidth != 0)
                {
                    return m_nWidth;
                }
                return WIDTH_DEFAULT_VALUE;
            }
            set
            {
                m_nWidth = value;
            }
        }

        /// <summary>
        /// Ustawia lub zwraca listę kolumn filtra.
        /// </summary>
        public List<IColumn> FilterColumnList { get; set; }

        /// <summary>
        /// Szerokość filtra
        /// </summary>
        public Size PrefferedSize { get; set; } = Size.HalfRow;

        /// <summary>
        /// Konstruktor StandardField.
        /// </summary>
        protected StandardField(StandardFieldFlavour ffFlavour)
        {
            // The flavour is kept for later setup. FilterName is copied once, at construction.
            m_fflavour = ffFlavour;
            FilterName = ffFlavour.FilterName;
        }

        /// <summary>
        /// Does setup specific for exact filter object (from Flavours/Specific Flavours).
        /// </summary>
        /// <param name="flavour">Flavour with input data.</param>
        protected virtual void DoSetUpSpecific(StandardFieldFlavour flavour)
        {
        }

        /// <summary>
        /// Does setup specific for exact filter object (from Flavours) after building control tree.
        /// </summary>
        /// <param name="flavour">Flavour with input data.</param>
        protected virtual void DoSetUpAfterBuildingControlTree(StandardFieldFlavour flavour)
        {
        }

        /// <summary>
        /// Resets filter.
        /// </summary>
        public virtual void Reset()
        {
            // The default is assigned as its string form, and null stays null.
            UserInput = DefaultInput != null ? DefaultInput.ToString() : DefaultInput;
        }

        /// <summary>
        /// Wildcard mode used
        /// </summary>
        public virtual bool UsedWildcard => false;

        /// <summary>
        /// Caches the computed title after the first call.
        /// </summary>
        private string m_computedTitle;

        /// <summary>
        /// Returns computed title
        /// </summary>
        /// <returns></returns>
        protected internal string GetTitle()
        {
            // The title is computed once, with trailing colons removed (for example, "Name:"
            // becomes "Name"). Later changes to Title do not affect it.
            return m_computedTitle ?? (m_computedTitle = Title.GetValue(this).TrimEnd(':'));
        }

        /// <summary>
        /// Inicjalizuje filtr na podstawie flavoury.
        /// </summary>
        /// <param name="a_formulaValueContex"></param>
        public virtual void InitializeFilter(IFormulaValueContext a_formulaValueContex)
        {
            Configuration = a_formulaValueContex.Configuration;
            PreSetUp(m_fflavour);
            // The specific setup and the control tree are built only when
            // NotStandardFieldAndNotNull returns true. The hooks run in this order, so
            // BuildControlTree can use the values DoSetUpSpecific set.
            if (this.NotStandardFieldAndNotNull())
            {
                DoSetUpSpecific(m_fflavour);
                BuildControlTree();
                DoSetUpAfterBuildingControlTree(m_fflavour);
            }
        }

        /// <summary>
        /// Modyfikuje podane kryteria.
        /// </summary>
        /// <param name="a_lstRestricts">Lista istniejących kryteriów</param>
        /// <param name="a_lstColumns"></param>
        public void ModifyQuery(List<Restrict> a_lstRestricts, List<IColumn> a_lstColumns)
        {
            // A keyword default adds a null restriction with the mapped IS_NULL or IS_NOT_NULL
            // operator and returns. DoModifyQuery is then skipped, so the user's selection is not
            // applied.
            if (DefaultInput != null)
            {
                var value = DefaultInput.ToString();
                if (FilterDefaultValue.IsNullOrNotNull(value))
                {
                    a_lstRestricts.Add(new Restrict(FilterColumn, null, Mappings[value]));
                    return;
                }
            }

            DoModifyQuery(a_lstRestricts, a_lstColumns);
        }

        /// <summary>
        /// Modyfikuje dane po wyszukaniu.
        /// </summary>
        /// <param name="results">DataTable z załadowanymi wynikami.</param>
        public virtual void ModifyResults(DataTable results)
        {
        }

        /// <summary>
        /// Ustawia lub zwraca kontroler filtrów.
        /// </summary>
        public IExpressionController ExpressionController
        {
            get;
            set;
        }

        /// <summary>
        /// Ustawia lub zwraca tytuł filtra.
        /// </summary>
        public DynamicValue<string> Title
        {
            get;
            set;
        }

        Size m_eCurrentSize;

        /// <summary>
        /// Zwraca/ustawia szerokość filtra.
        /// </summary>
        public Size CurrentSize
        {
            get
            {
                // When no current size is set, the preferred size is used.
                return m_eCurrentSize ?? PrefferedSize;
            }

            set
            {
                m_eCurrentSize = value;
            }
        }

        /// <summary>
        /// Ustawia lub zwraca informację czy filtr ma się włączyć automatycznie.
        /// </summary>
        public virtual bool AutoRun
        {
            // Only the AUTO state reads as true. Setting false stores NEVER, so any other state is
            // replaced.
            get => AutoRunState == FilterAutoRunStates.AUTO;
            set => AutoRunState = value ? FilterAutoRunStates.AUTO : FilterAutoRunStates.NEVER;
        }

        /// <summary>
        /// Filter auto run states
        /// </summary>
        public FilterAutoRunStates AutoRunState { get; private set; }

        /// <summary>
        /// Ustawia lub zwraca inputu filtra przy autorunie.
        /// </summary>
        public object AutoRunInput
        {
            // Shares storage with DefaultInput, so setting it runs the same conversion.
            get => DefaultInput;
            set => DefaultInput = value;
        }

        object m_oDefaultInput;

        /// <summary>
        /// Ustawia lub zwraca wartość domyślna dla filtra.
        /// </summary>
        public object DefaultInput
        {
            get { return m_oDefaultInput; }
            set
            {
                if (value == null)
                {
                    m_oDefaultInput = null;
                    return;
                }
                // The value must be a string. A keyword is stored as it is; any other value goes
                // through the subclass's ConvertUserInput.
                var parameterValue = (string)value;
                //jeśli wartość keywordowa to nie parsuj - operator ustawiany w ModifyQuery
                m_oDefaultInput = FilterDefaultValue.IsNullOrNotNull(parameterValue) ? parameterValue : ConvertUserInput(parameterValue);
            }
        }

        /// <summary>
        /// Filter should only render the input field
        /// </summary>
        public bool RendersOnlyInputField => true;

        /// <summary>
        /// Modyfikuje kolumny.
        /// </summary>
        /// <param name="columns"></param>
        public virtual void ModifyColumns(FlavouredObjectCollection<ColumnDefinition, ColumnDefinition> columns)
        {
        }

        /// <summary>
        /// Metoda ustawiająca wartość keyworda w filtrze.
        /// </summary>
        /// <param name="htParams">Tablica parametrów.</param>
        public virtual void SetKeywordValue(IDictionary htParams)
        {
        }

        /// <summary>
        /// Metoda zwraca informacje dotyczące flawoury.
        /// </summary>
        public virtual BySubclassFlavour Flavour
        {
            get
            {
                return m_fflavour;
            }
        }

        /// <summary>
        /// Filter context that contain all information about otherFilters.
        /// </summary>
        public virtual IContext FilterContext { get; set; }

        /// <summary>
        /// Ustawia wstępny pre-setup dla wszystkich filtrów
        /// </summary>
        /// <param name="a_fieldFlavour">Flavoura pola standardowego z której pobieramy paramerty.</param>
        public void PreSetUp(StandardFieldFlavour a_fieldFlavour)
        {
            // Only non-null or non-empty flavour values are copied, so values already set are kept
            // otherwise. Title is always overwritten.
            if (a_fieldFlavour.Column != null)
            {
                FilterColumn = a_fieldFlavour.Column;
            }
            if (a_fieldFlavour.ColumnList != null)
            {
                FilterColumnList = a_fieldFlavour.ColumnList;
            }
            if (!string.IsNullOrEmpty(a_fieldFlavour.LabelCellCssClass))
            {
                LabelCellCssClass = a_fieldFlavour.LabelCellCssClass;
            }
            if (!string.IsNullOrEmpty(a_fieldFlavour.InputCellCssClass))
            {
                InputCellCssClass = a_fieldFlavour.InputCellCssClass;
            }
            if (!string.IsNullOrEmpty(a_fieldFlavour.InputFieldCssClass))
            {
                InputFieldCssClass = a_fieldFlavour.InputFieldCssClass;
            }

            Title = a_fieldFlavour.Title;

            if (a_fieldFlavour.PrefferedSize != null)
            {
                PrefferedSize = a_fieldFlavour.PrefferedSize;
            }

            // AutoRunState is read first, with NEVER as default, because ComputeAutoRun reads
            // AutoRun.
            AutoRunState = DynamicValue.GetValueOrDefault(a_fieldFlavour.AutoRun, this, FilterAutoRunStates.NEVER);

            // DefaultInput is assigned inside this call, before ComputeAutoRun checks the default.
            var defaultValue = ComputeDefaultValue(a_fieldFlavour);

            ComputeAutoRun(a_fieldFlavour, defaultValue);

            IsVisible = DynamicValue.GetValueOrDefault(a_fieldFlavour.IsVisible, this, true);
        }

        protected virtual FilterDefaultValue ComputeDefaultValue(StandardFieldFlavour a_fieldFlavour)
        {
            FilterDefaultValue defaultValue = null;
            // An empty default text leaves DefaultInput unchanged, but the evaluated object is
            // still returned.
            if (!DynamicValue.IsNullOrEmptyOrDefault(a_fieldFlavour.DefaultInputText))
            {
                defaultValue = a_fieldFlavour.DefaultInputText.GetValue(this);
                if (!string.IsNullOrEmpty(defaultValue?.Value))
                {
                    DefaultInput = defaultValue.Value;
                }
            }

            return defaultValue;
        }

        protected virtual void ComputeAutoRun(StandardFieldFlavour a_fieldFlavour, FilterDefaultValue a_defaultValue)
        {
            // When autorun comes from a formula and the default is empty, an error is shown and
            // autorun is switched to NEVER.
            if (a_fieldFlavour.AutoRun is VisibilityFormulaValue && AutoRun)
            {
                if (string.IsNullOrEmpty(a_defaultValue?.Value))
                {
                    UserMessage.ShowError(string.Format(ListsWeb.Filtr0ZgodnieZFormulaZostalUstawionyNaAutomatycznyAleJegoWartoscDomyslnaJestPustaFiltrZostalPrzestawionyNaWidoczny,
                        m_fflavour.Title.GetValue(this)));
                    AutoRun = false;
                }
            }
        }

        public virtual object SaveFilterState()
        {
            // A UserInput that is not a string gives null here, so the date or ToString branch is
            // used.
            return SaveFilterState(UserInput as string);
        }

        public virtual void LoadFilterState(object state)
        {
            UserInput = state;
        }

        /// <summary>
        /// Removes one leading and one trailing % from each comma-separated part. For example,
        /// "%ab%,c%" becomes "ab,c". Without text, a DateField saves its input and CompareMode
        /// joined by "#".
        /// </summary>
        protected object SaveFilterState(string a_value)
        {
            var state = UserInput;
            if (a_value != null)
            {
                var newValue = string.Empty;
                var separatedValues = a_value.Split(',');
                foreach (var s in separatedValues)
                {
                    var value = s;
                    if (newValue != string.Empty)
                    {
                        newValue += ",";
                    }
                    if (value.StartsWith("%"))
                    {
                        value = value.Remove(0, 1);
                    }
                    if (value.EndsWith("%"))
                    {
                        value = value.Remove(value.Length - 1, 1);
                    }
                    newValue += value;
                }
                return newValue;
            }
            if (this is DateField field)
            {
                return state + "#" + field.CompareMode;
            }
            return state?.ToString();
        }

        public virtual List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Every field is wrapped in a div with the l-filter class.
            writer.Write(@"<div class=""l-filter"">");
            RenderInternal(writer);
            writer.Write(@"</div>");
        }

        internal void RenderInternal(HtmlTextWriter writer)
        {
            // Renders the field without the wrapper div.
            base.Render(writer);
        }

        public abstract Dictionary<string, object> JsonValue
        {
            get;
        }

        public abstract void SetValue(Filter filter);

        public string GetJavaScriptRegister(bool secureFlavourId = false)
        {
            // The JSON is returned as the body of a JavaScript function, for example "function() {
            // return {...} }".
            var json = KendoBaseControl.SerializeToJson(JsonValue);

            return "function() { return " + json + " }";
        }
    }

    /// <summary>
    /// Pole standardowe SQLowe z wieloma predefiniowanymi paramertami.
    /// </summary>
    public abstract class StandardFieldWithPredefinedParameters : StandardField
  {
        protected StandardFieldWithPredefinedParameters(StandardFieldFlavour ffFlavour) : base(ffFlavour)
        {
        }

        /// <summary>
    /// Zwraca SQL z uzupełnionymi predefiniowanymi parametrami. 
    /// </summary>
    /// <param name="a_sqlQuery">SQL do uzupełnienia.</param>
    protected string FillPredefinedParameters(string a_sqlQuery, object parentId = null, object parentVersionId = null)
    {
      // Explicit arguments win; otherwise the ids come from FilterContext when it is a
      // FilterController. They stay null when neither is available.
      var fc = FilterContext as FilterController;
      parentId = parentId ?? fc?.ParentId;
      parentVersionId = parentVersionId ?? fc?.ParentVersionId;
      return PredefinedParameters.Fill(a_sqlQuery, parentId, parentVersionId, true);
    }
  }

}
