/*
 * Connects a filter view to a list control on an ASP.NET Web Forms page. It builds filter fields
 * from the list's configuration, checks the values the user entered and turns them into query
 * restrictions for a data loader. OnInit registers for control state and subscribes to the view's
 * search and reset events. Unless the list is initialized manually, it defers InitController to
 * Page.InitComplete, which creates the fields and columns and places the fields in the view. The
 * click handlers only set flags, which PrepareList reads when it merges fresh restrictions with
 * those kept across postbacks through SaveState and LoadState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Log;
using RentaRel.BusinessPlatform.Lists.Web.Resources.Lang;
using RentaRel.Framework.Data;
using RentaRel.Framework.UserMessages;
using GS = RentaRel.BusinessPlatform.Lists.Filters.StandardFields.StandardFieldFactory;

namespace RentaRel.BusinessPlatform.Lists.Web.Filters {
    using RentaRel.BusinessPlatform.Application.Contracts;

    /// <summary>
    /// Page control that owns the filter fields and acts as their IContext. Its inner content is
    /// parsed into properties rather than child controls.
    /// </summary>
    [ParseChildren( true )]
    [PersistChildren( false )]
    public class FilterController : Control, IContext {
        #region Helper calsses

        /// <summary>
        /// Snapshot of the controller that travels between requests as one string. Serialize and
        /// Deseriaize must keep the same eight positions in the same order. ActionFilter and
        /// Restrictions are stored as raw strings, while the other members go through
        /// StringSerialization.Serialize.
        /// </summary>
        private class FilterControllerState {
            public bool ShouldFillList { get; set; }
            public int PreviousParentId { get; set; }
            public string Restrictions { get; set; }
            public Guid ListVersionId { get; set; }
            public object ParentId { get; set; }
            public object ParentVersionId { get; set; }
            /// <summary>
            /// Defaults to true, so a state rebuilt from empty data behaves like a search click.
            /// </summary>
            public bool IsSearchClick { get; set; } = true;
            public string ActionFilter { get; set; }

            public string Serialize() {
                return StringSerialization.SerializationJoin( new object[] {
                    StringSerialization.Serialize( ShouldFillList ),
                    StringSerialization.Serialize( PreviousParentId ),
                    StringSerialization.Serialize( ListVersionId ),
                    StringSerialization.Serialize( ParentId ),
                    StringSerialization.Serialize( ParentVersionId ),
                    StringSerialization.Serialize( IsSearchClick ),
                    ActionFilter,
                    Restrictions
                } );
            }

            /// <summary>
            /// A null or empty string gives a default state. Otherwise the split result is read by
            /// index, so it needs at least eight parts or indexing throws.
            /// </summary>
            public static FilterControllerState Deseriaize( string data ) {
                if ( !string.IsNullOrEmpty( data ) ) {
                    var strings = StringSerialization.SerializationSplit( data );
                    return new FilterControllerState() {
                        ShouldFillList = StringSerialization.Deserialize<bool>( strings[0] ),
                        PreviousParentId = StringSerialization.Deserialize<int>( strings[1] ),
                        ListVersionId = StringSerialization.Deserialize<Guid>( strings[2] ),
                        ParentId = StringSerialization.Deserialize<int>( strings[3] ),
                        ParentVersionId = StringSerialization.Deserialize<Guid?>( strings[4] ) ?? Guid.Empty,
                        IsSearchClick = StringSerialization.Deserialize<bool>( strings[5] ),
                        ActionFilter = strings[6],
                        Restrictions = strings[7]
                    };
                }

                return new FilterControllerState();
            }
        }

        #endregion



        /// <summary>
        /// Key under which PrepareList passes ParentId to SetKeywordValue, together with
        /// PARENT_VERSION_ID for ParentVersionId.
        /// </summary>
        public const string PARENT_ID = "ParentId";
        public const string PARENT_VERSION_ID = "ParentVersionID";
        private const string ACTION_FILTER = "ActionFilter";
        public bool AlreadyLoaded { get; set; }

        /// <summary>
        /// Reads and writes the list control's own ParentId, so assigning it here, as LoadState
        /// does, also changes the list.
        /// </summary>
        public object ParentId {
            get { return _list.ParentId; }
            set { _list.ParentId = value; }
        }

        public object ParentVersionId { get; set; }

        public string ActionFilter { get; set; }


        [Editor( "System.ComponentModel.Design.MultilineStringEditor,System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( UITypeEditor ) )]
        [PersistenceMode( PersistenceMode.InnerProperty )]
        [TypeConverter( "System.ComponentModel.MultilineStringConverter,System, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" )]
        [DefaultValue( "" )]
        [Description( "XML konfigurujący kontroler filtra." )]
        [Category( "Behavior" )]
        [DesignOnly( true )]
        public string Config { get; set; }

        [Themeable( false )]
        [Category( "Behavior" )]
        [DefaultValue( "" )]
        [Description( "Identyfikator (ID) kontrolki widoku filtra. Kontrolka ta powinna znajdować się w tym samym NamingContainer co kontroler." )]
        [DesignOnly( true )]
        public string FilterViewId { get; set; }

        private IFilterView m_FilterView;

        /// <summary>
        /// Resolved on first use by FilterViewId within this control's NamingContainer, then
        /// cached. It throws FilterException when the ID is empty, no control has that ID, or the
        /// control lacks IFilterView. The setter replaces the cache and skips the lookup.
        /// </summary>
        public IFilterView View {
            get {
                if ( m_FilterView == null ) {
                    if ( string.IsNullOrEmpty( FilterViewId ) )
                        throw new FilterException( ListsWeb.NieOkreslonoKontrolkiWidokuFiltra );

                    Control ctrl = NamingContainer.FindControl( FilterViewId );

                    if ( ctrl == null )
                        throw new FilterException( ListsWeb.NieMoznaOdnalezcKontrolkiWidokuFiltraOID0, FilterViewId );

                    m_FilterView = ctrl as IFilterView;

                    if ( m_FilterView == null )
                        throw new FilterException( ListsWeb.KontrolkaWidokuFiltraNieImplementujeInterfejsuIFilterView );
                }

                return m_FilterView;
            }
            set { m_FilterView = value; }
        }

        private IFilterList m_FilterList;

        /// <summary>
        /// Same lazy lookup as View, but it searches for the list control's ClientID and requires
        /// the found control to implement IFilterList.
        /// </summary>
        public IFilterList List {
            get {
                if ( m_FilterList == null ) {
                    if ( string.IsNullOrEmpty( _list.ClientID ) )
                        throw new FilterException( ListsWeb.NieOkreslonoKontrolkiListy );

                    Control ctrl = NamingContainer.FindControl( _list.ClientID );

                    if ( ctrl == null )
                        throw new FilterException( ListsWeb.NieMoznaOdnalezcKontrolkiListyOID0, _list.ClientID );

                    m_FilterList = ctrl as IFilterList;

                    if ( m_FilterList == null )
                        throw new FilterException( ListsWeb.NieMoznaOdnalezcAdapteraDlaKontrolkiTypu0, ctrl.GetType() );
                }

                return m_FilterList;
            }
            set { m_FilterList = value; }
        }

        [Themeable( false )]
        [Category( "Behavior" )]
        [DefaultValue( "" )]
        [Description( "Identyfikator (ID) kontrolki wyświetlającej informacje użytkownikowi. Kontrolka ta powinna znajdować się w tym samym NamingContainer co kontroler." )]
        [DesignOnly( true )]
        public string MessageDisplayID { get; set; }

        public IDataLoader DataLoader { get; set; }

        [Themeable( false )]
        [Category( "Behavior" )]
        [DefaultValue( false )]
        [Description( "Ładowanie listy przy pierwszym uruchomieniu." )]
        [DesignOnly( true )]
        public bool FillListOnStartup { get; set; }

        public DisplayMode DisplayMode { get; set; }

        public bool ShouldFillList { get; set; }

        public bool ListInitializedManually { get; set; }

        public bool SearchButtonWasClicked { get; set; }

        /// <summary>
        /// Set only by PrepareList when IsSearchClick is true and never cleared here. It controls
        /// whether validation messages are shown and whether ValidateInsertValue checks anything.
        /// </summary>
        private bool SearchWasClicked { get; set; }

        public bool ListPrepared { get; set; }

        public bool ControlIsValid { get; set; }

        /// <summary>
        /// Non-AutoRun fields in SortedList order, whether visible or not.
        /// </summary>
        public List<IFilterField> VisibleFilters {
            get { return Fields.SortedList.Where( filter => !filter.AutoRun ).Select( filter => filter ).ToList(); }
        }

        /// <summary>
        /// True on a new controller and after a search or reset click. OnPreRender clears it.
        /// </summary>
        public bool IsSearchClick { get; set; } = true;

        private List<ColumnDefinition> m_LstColumnDef = new List<ColumnDefinition>();
        private readonly List<Order> m_LstOrders = new List<Order>();
        private readonly List<IColumn> m_LstColumns = new List<IColumn>();
        /// <summary>
        /// Final restrictions from the last PrepareList, handed to the SQL loader and to wrapper
        /// fields.
        /// </summary>
        private List<Restrict> m_LstModifiedRestricts = new List<Restrict>();
        private readonly CustomControls.List _list;

        public FilterController( CustomControls.List list ) {
            _list = list;
        }

        /// <summary>
        /// Accessing View here resolves the view control, so a missing or wrong view throws during
        /// Init. Subscribing now lets postback events raised later in the lifecycle reach the
        /// handlers. Deferring InitController to InitComplete lets every control finish its own
        /// Init first.
        /// </summary>
        protected override void OnInit( EventArgs a_event ) {
            base.OnInit( a_event );

            Page.RegisterRequiresControlState( this );

            View.SearchClick += View_SearchClick;
            View.ResetListClick += View_ResetListClick;

            if ( !ListInitializedManually ) {
                Page.InitComplete += Page_InitComplete;
            }
        }

        /// <summary>
        /// Clears the click flag once postback events have been handled, so a later request without
        /// a click does not count as a search.
        /// </summary>
        protected override void OnPreRender( EventArgs a_event ) {
            base.OnPreRender( a_event );

            IsSearchClick = false;
        }

        /// <summary>
        /// Stops the list from filling and marks a search click, so PrepareList starts a fresh
        /// restriction list instead of reusing stored entries.
        /// </summary>
        private void View_ResetListClick( object a_sender, EventArgs a_event ) {
            ShouldFillList = false;
            IsSearchClick = true;
            ResetFilters();
        }

        /// <summary>
        /// Returns early when InitController has not yet created Fields. Hidden fields and AutoRun
        /// fields keep their values.
        /// </summary>
        internal void ResetFilters() {
            if ( Fields == null ) {
                return;
            }

            var filtersToReset = Fields.SortedList.Where(a_filter => !a_filter.AutoRun && a_filter.IsVisible);

            foreach(var filter in filtersToReset) {
                filter.Reset();
            }
        }

        /// <summary>
        /// Only copied into and out of saved state; nothing else here reads it.
        /// </summary>
        private int m_previousParentId;

        /// <summary>
        /// GetListId must be assigned before this runs. Restrictions stay null when no restriction
        /// list has been built or loaded yet.
        /// </summary>
        internal object SaveState() {
            var filters = new FilterController.FilterControllerState {
                ShouldFillList = ShouldFillList,
                PreviousParentId = m_previousParentId,
                ListVersionId = GetListId(),
                ParentId = ParentId,
                ParentVersionId = ParentVersionId,
                IsSearchClick = IsSearchClick,
                ActionFilter = ActionFilter,
                Restrictions = _restrictionsList?.Serialize()
            }.Serialize();

            return filters;
        }

        /// <summary>
        /// A null state leaves every member unchanged. A non-null state must be the string produced
        /// by SaveState. Stored restrictions are rebuilt with FindColumnByName and the list version
        /// ID saved beside them.
        /// </summary>
        internal void LoadState( object controlState ) {
            if ( controlState == null ) {
                return;
            }

            var state = FilterController.FilterControllerState.Deseriaize( (string) controlState );

            ShouldFillList = state.ShouldFillList;
            m_previousParentId = state.PreviousParentId;
            ParentId = state.ParentId;
            ParentVersionId = state.ParentVersionId;
            IsSearchClick = state.IsSearchClick;
            ActionFilter = state.ActionFilter;

            _restrictionsList = RestrictionsList.Deserialize( FindColumnByName, state.Restrictions, state.ListVersionId );
        }

        private void Page_InitComplete( object a_sender, EventArgs a_event ) {
            // Unsubscribes first so initialization runs once per page instance.
            Page.InitComplete -= Page_InitComplete;

            InitController( _list );
        }

        private void View_SearchClick( object a_sender, EventArgs a_event ) {
            ShouldFillList = true;
            IsSearchClick = true;
            SearchButtonWasClicked = true;
        }

        /// <summary>
        /// Only fields for which NotStandardFieldAndNotNull is true are checked. Because of
        /// &amp;&amp;, ValidateInsertValue and its messages are skipped once ValidateFields fails.
        /// </summary>
        public bool ValidateSearchControls()
        {
            var validatedFilters = Fields.SortedList.Where(a_field => a_field.NotStandardFieldAndNotNull()).ToArray();
            return ValidateFields(validatedFilters) && ValidateInsertValue(validatedFilters);
        }

        /// <summary>
        /// Runs Validate on every field whose expression controller, if any, allows it, collecting
        /// errors and warnings. The messages appear only after a search click, but the result is
        /// returned either way.
        /// </summary>
        private bool ValidateFields(IEnumerable<IFilterField> a_fieldToValidate)
        {
            bool isValid = true;

            List<String> lstErrors = new List<string>();
            List<String> lstWarnings = new List<string>();

            if (Fields != null)
                isValid = a_fieldToValidate.Where(oField => oField.ExpressionController == null || oField.ExpressionController.ShouldBeExpressed(oField)).Aggregate(isValid, (current, oField) => current & oField.Validate(lstErrors, lstWarnings));

            if (SearchWasClicked)
            {
                foreach (String strError in lstErrors)
                    UserMessage.ShowError(strError, string.Empty);

                foreach (String strWarning in lstWarnings)
                    UserMessage.ShowWarning(strWarning, string.Empty);
            }

            return isValid;
        }

        /// <summary>
        /// Returns true without checking anything unless a search was clicked. For each
        /// StandardField with non-empty input, keyword input goes to CheckKeyWord and other input
        /// is test-converted to the column's type. For example, input "12a" on a System.Int32
        /// column makes Convert.ChangeType throw, which shows an error and returns false, while
        /// "12" passes.
        /// </summary>
        private bool ValidateInsertValue( IEnumerable<IFilterField> a_fieldToValidate )
        {
            bool isValid = true;

            if (SearchWasClicked)
            {
                foreach (var oField in a_fieldToValidate.OfType< StandardField>())
                {
                    try
                    {
                        var oInsertValue = oField.UserInput;

                        if (oInsertValue != null && oInsertValue.ToString() != string.Empty)
                        {
                            // When the type name cannot be resolved, GetType returns null.
                            // Convert.ChangeType then throws inside the inner try, which reports a
                            // conversion error.
                            Type tDataType = Type.GetType(oField.FilterColumn.DataType);

                            if (oInsertValue is string)
                                if (((string)oInsertValue).StartsWith("@") || ((string)oInsertValue).StartsWith("%@"))
                                {
                                    // Keyword input skips the conversion check whether or not
                                    // CheckKeyWord accepts it. A rejected keyword already shows
                                    // its own error.
                                    if (!CheckKeyWord((string)oInsertValue, tDataType))
                                    {
											UserMessage.ShowError(string.Format(Localization.AnErrorOccurredInField0KeyWordIsForbidden, oField.GetTitle()), string.Empty);
                                            isValid = false;
                                        }

                                    continue;
                                }

                            // Wildcard input and input already of the column's runtime type are
                            // not converted.
                            if (!oField.UsedWildcard)
                                if (oInsertValue.GetType() != tDataType)
                                    try
                                    {
                                        // Combinations accepted without conversion: a Guid column
                                        // given a Guid[], any Guid input, and a DateTime column
                                        // given a range string that
                                        // KendoFromToPicker.IsCorrectRange accepts. Also accepted
                                        // are DictionaryReturnType columns and bool columns on
                                        // TextField or SqlSelectableListField.
                                        if ((tDataType == typeof(Guid)) && (oInsertValue is Guid[]))
                                            continue;
                                        if (oInsertValue is Guid)
                                            continue;
                                        if (tDataType == typeof(DateTime) && KendoFromToPicker.IsCorrectRange(oInsertValue.ToString()))
                                            continue;
                                        if (tDataType == typeof(Framework.Formula.Impl.ReturnType.DictionaryReturnType))
                                            continue;
                                        if (tDataType == typeof(bool) && (oField is TextField || oField is SqlSelectableListField))
                                            continue;

                                        // Multi-value input is converted element by element, and
                                        // the first element that fails jumps to the catch.
                                        if (oInsertValue as object[] is { } insertValues)
                                        {
                                            foreach(var value in insertValues)
                                            {
                                                Convert.ChangeType( value, tDataType );
                                            }
                                        }
                                        else {
                                            Convert.ChangeType(oInsertValue, tDataType);
                                        }
                                    }
                                    catch
                                    {
										UserMessage.ShowError(string.Format(Localization.AnErrorOccurredInField01CannotBeConvertedToType2, 
                                                                                oField.GetTitle(), oInsertValue, tDataType),
                                                                                string.Empty);
                                        isValid = false;
                                    }
                        }
                    }
                    catch (FormatException)
                    {
                        // A FormatException raised outside the inner conversion attempt marks the
                        // input invalid without showing a message.
                        isValid = false;
                    }
                }
            }

            return isValid;
        }

        private static bool CheckKeyWord(string a_strInputData, Type a_tDataType)
        {
            if (Regex.IsMatch(a_strInputData, string.Format("{0}|{1}|{2}|{3}", "@Today", "@Dziś", "@Now", "@Teraz"), RegexOptions.IgnoreCase))
                if (a_tDataType == typeof(DateTime))
                    return true;

            if (Regex.IsMatch(a_strInputData, string.Format("{0}|{1}|{2}|{3}", "@Parent", "@Nadrzędny", "@Version", "@Wersja"), RegexOptions.IgnoreCase))
                if (a_tDataType == typeof(Int32) || a_tDataType == typeof(Int64) || a_tDataType == typeof(string))
                    return true;

            if (Regex.IsMatch(a_strInputData, string.Format("{0}|{1}", "@Me", "@Ja"), RegexOptions.IgnoreCase))
                if (a_tDataType == typeof(string))
                    return true;

            return false;
        }

        /// <summary>
        /// Returns true when the values differ. When both values are IConvertible, c2 is converted
        /// to c1's type: c1 = 5 and c2 = "5" compare equal and return false. A failed conversion
        /// throws. Any other pair, including a null c1, falls back to reference inequality on
        /// object.
        /// </summary>
        public static bool ValueEquality(object c1, object c2)
        {
            if (c1 is IConvertible && c2 is IConvertible)
            {
                if (c1.Equals(Convert.ChangeType(c2, c1.GetType())))
                    return false;
                else
                    return true;
            }

            return c1 != c2;
        }

        /// <summary>
        /// Needs InitController to have run and DataLoader to be set. It gathers restrictions from
        /// visible fields, merges them with stored ones, adjusts them for the parent and passes the
        /// result to the loader.
        /// </summary>
        public void PrepareList()
        {
            if (IsSearchClick)
                SearchWasClicked = true;

            RestrictionsList lstRestricts = new RestrictionsList();

            m_LstColumnDef = m_ColColumns.SortedList;

            // Only definitions that carry a data column contribute to the columns given to the
            // fields' ModifyQuery.
            m_LstColumns.AddRange(m_LstColumnDef.Where(a_col => a_col.HasDataColumn).Select(a_col => a_col.Column));

            var addParams = new Hashtable { { PARENT_ID, ParentId }, { PARENT_VERSION_ID, ParentVersionId } };
            // A field joins only when it is visible and its expression controller, if any, allows
            // it.
            List<IFilterField> lstVisibleOrEmbeddedFilters = Fields.SortedList.Where(filter => (filter.ExpressionController == null || filter.ExpressionController.ShouldBeExpressed(filter)) && filter.IsVisible).ToList();

            lstVisibleOrEmbeddedFilters.ForEach( field => {
                if (field.NotStandardFieldAndNotNull()) {
                    field.SetKeywordValue(addParams);
                }

                var generatedRestricts = new List<Restrict>();
                field.ModifyQuery(generatedRestricts, m_LstColumns);

                if (generatedRestricts.Any()) {
                    // Restrictions are grouped by the standard field's Key() or by the flavour's
                    // text. A field with the same key as an earlier one overwrites that group.
                    var key = field.TryGetStandardField(out var standardField) 
                        ? standardField.Key() 
                        : field.Flavour.ToString();

                    lstRestricts[key] = generatedRestricts;
                }
            } );

            // A search click, or having no stored list, discards restrictions kept from earlier
            // requests. Otherwise fresh groups replace only matching keys: stored {A, B} plus
            // fresh {B'} gives {A, B'}.
            if ( _restrictionsList == null || SearchWasClicked ) {
                _restrictionsList = new RestrictionsList();
            }

            foreach ( var restriction in lstRestricts ) {
                _restrictionsList[restriction.Key] = restriction.Value;
            }

            lstRestricts = _restrictionsList;

            var lstGeneratedRestricts = lstRestricts.Values.SelectMany(item => item).ToList();

            // The flattened list is adjusted for ParentId and ParentVersionId, and only this
            // result reaches the loader.
            m_LstModifiedRestricts = lstGeneratedRestricts.ModifyQuery(ParentId, ParentVersionId);

            lstVisibleOrEmbeddedFilters.OfType<WrapperField>().ToList().ForEach(a_this => a_this.ModifyGeneratedRestrictions(m_LstModifiedRestricts));

            if (DataLoader is IFilterParent)
                ((IFilterParent)DataLoader).ParentId = ParentId;

            if (DataLoader is Sql.SqlDataLoader sqlDataLoader)
                sqlDataLoader.Restricts = m_LstModifiedRestricts;

            SetDistinct();

            ListPrepared = true;
        }

        /// <summary>
        /// Distinct rows are enabled when any field, visible or not, implements IComplexFilter, and
        /// disabled otherwise.
        /// </summary>
        private void SetDistinct()
        {
            DataLoader.UseDistinct = false;

            if (Fields.SortedList.OfType<IComplexFilter>().Any())
            {
                DataLoader.UseDistinct = true;
                return;    
            }
        }

        private void InitiateFilterObjects()
        {
            // Every field must implement IFilterObject, or the cast throws.
            foreach (IFilterField field in Fields.SortedList)
                ((IFilterObject)field).FilterContext = this;
        }

        /// <summary>
        /// Only non-AutoRun StandardFields are shown in the view, yet every field may add or change
        /// columns. The view must be a concrete FilterView for the group rendering cast.
        /// </summary>
        private void PlaceFilterFields( bool isHorizontalLayout )
        {
            foreach (IFilterField field in Fields.SortedList)
            {
                if (field is StandardField && !field.AutoRun)
                    View.AddFilterField((StandardField)field);

                field.ModifyColumns(m_ColColumns);
            }

            ((FilterView) View).RenderGroups(isHorizontalLayout);
        }

        /// <summary>
        /// The control's Parent must implement IFormulaValueContext. Each configured flavour
        /// produces one field through the factory, initialized with that context. Fields is locked
        /// once all are added, and the empty column collection is filled later by
        /// PlaceFilterFields.
        /// </summary>
        private void FillCollections(Strategies.Config config)
        {
            IFormulaValueContext context = (IFormulaValueContext)Parent;

            Fields = new FlavouredObjectCollection<IFilterField, BySubclassFlavour>();

            config.FilterFields.Cast<RentaRel.BusinessPlatform.Lists.Filters.StandardFields.StandardFieldFlavour>().ToList().ForEach(flavour =>
                                                                                              {
                                                                                                  var filter = (IFilterField) GS.CreateAssociatedObject(flavour);
                                                                                                  filter.InitializeFilter(context);
                                                                                                  Fields.Add(filter);

                                                                                              });
            
            Fields.Lock();

            m_ColColumns = new FlavouredObjectCollection<ColumnDefinition, ColumnDefinition>();
        }

        /// <summary>
        /// Public so it can be called directly when ListInitializedManually is set. The order
        /// matters: fields must exist before they get their context and are placed. Columns are
        /// locked only after every field has had ModifyColumns.
        /// </summary>
        public void InitController(CustomControls.List list)
        {
            FillCollections(list.ListDefinition.Config);
            InitiateFilterObjects();
            PlaceFilterFields(list.ListDefinition.IsHorizontalLayout);

            m_ColColumns.Lock();

            ((FilterView) View).DisplayMode = DisplayMode;
        }
        public FlavouredObjectCollection <IFilterField, BySubclassFlavour > Fields { get; private set; }
        /// <summary>
        /// LoadState uses this to resolve stored restrictions, so it must be assigned before
        /// LoadState runs.
        /// </summary>
        public Func <string, Guid, IColumn> FindColumnByName { get; internal set; }
        private FlavouredObjectCollection <ColumnDefinition, ColumnDefinition> m_ColColumns;
        private RestrictionsList _restrictionsList;

        /// <summary>
        /// SaveState calls this to record the list version next to the stored restrictions.
        /// </summary>
        public Func <Guid> GetListId { get; internal set; }

        public void FillFilters(List <Filter> listParametersFilters)
        {
            // Values are assigned by position to non-AutoRun fields in SortedList order. Extra
            // values are ignored, and too few make Dequeue throw InvalidOperationException.
            var filters = new Queue <Filter>(listParametersFilters);
            Fields.SortedList.Where(filter => !filter.AutoRun).ToList().ForEach(filter => { filter.SetValue(filters.Dequeue()); });
        }
    }
}
