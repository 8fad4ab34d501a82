// ReSharper disable SuspiciousTypeConversion.Global
#region USING DIRECTIVES

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Integrity;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.BusinessPlatform.Lists.ActionData.AddFormParameter;
using RentaRel.BusinessPlatform.Lists.Columns;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.BusinessPlatform.Lists.ElementSelection;
using RentaRel.BusinessPlatform.Lists.Filters.Interfaces;
using RentaRel.BusinessPlatform.Lists.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Formula;
using static RentaRel.BusinessPlatform.Lists.QueryAbstraction.Restrict;
using RentaRel.BusinessPlatform.Lists.Sql;
using RentaRel.BusinessPlatform.Lists.UserColumn;
using RentaRel.BusinessPlatform.Lists.Web.Filters;
using RentaRel.BusinessPlatform.Lists.Web.Filters.StandardFields;
using RentaRel.BusinessPlatform.Lists.Web.Interfaces;
using Lang = RentaRel.BusinessPlatform.Lists.Web.Resources.Lang.ListsWeb;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using RentaRel.Framework.UserMessages;
using VTS2.Base.Expression;
using RentaRel.VersionServer;
using VTS2.Base.ValueType;

#endregion
// ReSharper disable PossibleNullReferenceException
// ReSharper disable RedundantCheckBeforeAssignment
namespace RentaRel.BusinessPlatform.Lists.Web.CustomControls
{
    /// <summary>
    /// The List control shows one configured list as a Kendo grid, with a filter view and filter
    /// controller, an optional action panel and a toolbar template. Its definition is loaded lazily
    /// from the version-server cache by ListId. InitList runs at Page.InitComplete, or through
    /// InitializeList when ListInitializedManually is set; it checks rights, wires the data loader
    /// and builds the panels. OnPreRender resets or restores filter and selection state and wires
    /// client events, and Render sends the grid options and filter scripts to the page. Rows are
    /// fetched through AsyncListHelper, keyed by ListId and ClientID.
    /// </summary>
    public class List : ElementViewerControl<ListNavigationData, ICustomListState>, IFormulaValueContext, IDynamicValueContext, IDynamicContextId, IParentProvider, IPostBackEventHandler, IExpressionValueContext
    {
        #region Delegates

        /// <summary>
        /// Loader shape that returns a table and reports an item count through the out parameter.
        /// </summary>
        public delegate DataTable DataLoadingFunc(out int i);

        /// <summary>
        /// Paged loader shape: takes a page number and returns that page's rows, with the total
        /// count in itemsCount.
        /// </summary>
        public delegate DataTable DataLoadingWithPageFunc(int pageNumber, out int itemsCount);
        #endregion

        #region Dynamic list state info
        /// <summary>
        /// Serializable snapshot built by SnapshotState and read back by AdhibitState: grid page
        /// index, selected ids and one saved entry per filter that is not AutoRun.
        /// </summary>
        [Serializable]
        public class DynamicListStateInfo : ICustomListState, IElementState
        {
            #region Implementation of ICustomListState

            /// <summary>
            /// Holds one entry per non-AutoRun filter, in the controller's SortedList order.
            /// AdhibitState reads the entries back with a running index, so both methods must skip
            /// the same fields in the same order.
            /// </summary>
            public List<object> Filters
            {
                get;
                set;
            }

            /// <summary>
            /// Copied from the grid's PageIndex. On restore it is applied only when the definition
            /// has FillOnStart set.
            /// </summary>
            public int CurrentPageIndex
            {
                get;
                set;
            }

            public string SortOrder { get; set; }

            public string SortBy { get; set; }

            /// <summary>
            /// Ids taken from the grid's checked rows at snapshot time. They are written back to
            /// the grid's SelectedElements on restore.
            /// </summary>
            public Collection<object> SelectedValues { get; set; }
            #endregion
        }

        #endregion

        /// <summary>
        /// Shared validator from ObjectBuilder. GetFormat looks up named input masks in its Masks
        /// dictionary.
        /// </summary>
        private static readonly IDataValidator Validation = ObjectBuilder.GetInstance<IDataValidator>();

        /// <summary>
        /// Header table filled by AddListHeader. OnPreRender hides it on every render that passes
        /// the rights check.
        /// </summary>
        private readonly Table m_tbHeaderTable = new Table();

        /// <summary>
        /// Created in InitializeControls. Many members dereference it, so they need
        /// CreateChildControls to have run first.
        /// </summary>
        private KendoArchGrid _kendoArchGrid;


        /// <summary>
        /// Definition listy.
        /// </summary>
        private ListDefinition m_ListDefinition;

        /// <summary>
        /// Id listy.
        /// </summary>
        private VersionId m_ListVersionId;

        /// <summary>
        /// Id listy rodzica.
        /// </summary>
        private object m_ParentId;

        /// <summary>
        /// Id wersji listy rodzica.
        /// </summary>
        private object m_ParentVersionId;

        /// <summary>
        /// Filtr zewntrzny.
        /// </summary>
        private string m_ActionFilter;

        /// <summary>
        /// Kontroler filtrw.
        /// </summary>
        private FilterController m_CtlController;

        /// <summary>
        /// Kontroler widoku filtrw.
        /// </summary>
        private FilterView m_CtlFilterView;

        /// <summary>
        /// Tryb wywietlania listy.
        /// </summary>
        private DisplayMode m_DisplayMode;

        /// <summary>
        /// Czy uytkownik posiada prawa do wywietlenia listy.
        /// </summary>
        private bool m_HasRights;

        /// <summary>
        /// Loader danych dla listy
        /// </summary>
        private SqlDataLoader m_sqlDataLoader;

        /// <summary>
        /// Listy id zaznaczonych elementw w gridzie po odfiltrowaniu elementw ktrych ju nie ma.
        /// </summary>
        private object[] m_filteredSelectedIds;
        /// <summary>
        /// Raised by ActionPanel_ActionClicked, with CallingControl set to this list, and only when
        /// a handler is attached.
        /// </summary>
        public event EventHandler<ActionDataEventArgs> NavigableClick;

        /// <summary>
        /// Invoked by DisplayElement after the ids, filter, parameters and display mode are set,
        /// but before the default sort is copied and InitializeList runs. The callback can
        /// therefore still change the list before it is built.
        /// </summary>
        public Action<List> ModifyList { get; set; }


        /// <summary>
        /// Raised first in OnPreRender, before state reset or restore and before the rights check.
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ListPreRenderStart;
        /// <summary>
        /// ResetStart and ResetEnd are raised back to back, with the same args, when the filter
        /// view's reset-list button is clicked.
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ResetStart;
        public event EventHandler<ActionDataEventArgs> ResetEnd;
        /// <summary>
        /// Subscriptions go straight to the filter view's AdditionalAction, so handlers can be
        /// attached only after InitializeControls has created m_CtlFilterView.
        /// </summary>
        public event EventHandler<ActionEventArgs> FilterViewSearchClick
        {
            add { m_CtlFilterView.AdditionalAction += value; }
            remove { m_CtlFilterView.AdditionalAction -= value; }
        }

        /// <summary>
        /// Created on first access and cached. CreateChildControls adds it to the control tree.
        /// </summary>
        public KendoTemplateControl KendoTemplateControl => _kendoTemplateControl ?? (_kendoTemplateControl = new KendoTemplateControl(this));

        /// <summary>
        /// GridId and IsEmpty stay null until the grid has been created.
        /// </summary>
        public String GridId => _kendoArchGrid?.ClientID;
        public bool? IsEmpty => _kendoArchGrid?.IsEmpty;
        /// <summary>
        /// Evaluated with this control as the dynamic-value context; an unset title yields an empty
        /// string.
        /// </summary>
        public override string Title => ListDefinition.Title.GetValueOrDefault(this, string.Empty);

        /// <summary>
        /// Falls back to "?" when no definition can be loaded.
        /// </summary>
        public string Identifier => Lang.List + ": " + (ListDefinition?.Id.ToString() ?? "?");

        /// <summary>
        /// Kept in ViewState under "FT". OnLoad sets it to !HasValue, so the first request stores
        /// true and every later postback stores false (true has a value, so !HasValue gives false).
        /// </summary>
        public bool? FirstTime
        {
            set
            {
                ViewState["FT"] = value;
            }
            get
            {
                return (bool?)ViewState["FT"];
            }
        }

        public bool ShowActionDataPanel { get; set; } = true;

        /// <summary>
        /// Looked up again on every access. It throws when ObjectBuilder has no IUserManager
        /// registered.
        /// </summary>
        private static string[] UserRoles
        {
            get
            {
                var um = ObjectBuilder.GetInstance<IUserManager>();
                if (um != null)
                {
                    return um.GetCurrentUserInfo().Roles.ToArray<string>();
                }

                throw new Exception(Lang.AppSingletonNieImplementujeWymaganegoInterfejsuIUserManager);
            }
        }

        #region IParentProvider Members

        /// <summary>
        /// Identyfikator listy rodzica kontrolki DDM_List
        /// </summary>
        public object ParentId
        {
            // The value is also pushed to the controller's data loader when that loader implements
            // IFilterParent, so filter queries see the new parent.
            set
            {
                m_ParentId = value;
                var f = m_CtlController?.DataLoader as IFilterParent;
                if (f != null)
                {
                    f.ParentId = value;
                }
            }
            get
            {
                return m_ParentId;
            }
        }

        #endregion

        /// <summary>
        /// Definicja listy.
        /// </summary>
        public ListDefinition ListDefinition
        {
            // A cached definition is returned at once. When the cache has no entry, nothing is
            // stored and the next access tries again. After a successful load, FillOnStart is
            // copied from the definition and an integrity check runs on it.
            get
            {
                #region 1. Jeeli definicja listy jest ustawiona.
                if (m_ListDefinition != null)
                {
                    return m_ListDefinition;
                }
                #endregion

                #region 2. Pobieram definicj na podstawie listy.
                // ListId may itself fall back to the page's NavigationElementId when no id was
                // assigned.
                m_ListDefinition = ListDefinition.LoadFromVersionServerCache(ListId);

                if (m_ListDefinition == null)
                {
                    return m_ListDefinition;
                }

                FillOnStart = m_ListDefinition.FillOnStart;

                m_ListDefinition.Check(new IntegrityContext());
                #endregion

                return m_ListDefinition;
            }
        }

        public bool LoadGridOnStart { get; set; }

        /// <summary>
        /// Without an "AspControlClientID" request parameter, the stored value is returned; this is
        /// the value copied from the definition on load or set by a caller. With that parameter,
        /// the loaded definition is read directly.
        /// </summary>
        public bool FillOnStart
        {
            get
            {
                if (Page.Request.Params["AspControlClientID"] == null)
                {
                    return m_fillOnStart;
                }

                return m_ListDefinition.FillOnStart;
            }
            set { m_fillOnStart = value; }
        }

        /// <summary>
        /// Lista customEvents do przypisania
        /// </summary>
        public List<CustomEvent> CustomEvents => m_listEvents ?? (m_listEvents = new List<CustomEvent>(m_ListDefinition.CustomEvents));

        #region IParentProvider Members

        /// <summary>
        /// Identyfikator wersji listy rodzica kontrolki DDM_List
        /// </summary>
        public object ParentVersionId
        {
            get
            {
                return m_ParentVersionId;
            }
            // Before the controller exists the value is only stored. Afterwards it is also handed
            // to the controller and to an IFilterParent loader. DisplayElement sets it to
            // string.Empty.
            set
            {
                m_ParentVersionId = value;

                if (m_CtlController == null)
                {
                    return;
                }

                m_CtlController.ParentVersionId = value;

                var f = m_CtlController.DataLoader as IFilterParent;

                if (f != null)
                {
                    f.ParentVersionId = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Filtr zewntrzny listy.
        /// </summary>
        public string ActionFilter
        {
            // Once the controller exists the value is forwarded to it. Before that, an assignment
            // is only kept in the field.
            set
            {
                m_ActionFilter = value;

                if (m_CtlController == null)
                {
                    return;
                }

                m_CtlController.ActionFilter = m_ActionFilter;
            }
            get
            {
                return m_ActionFilter;
            }
        }

        public string OnClick { set; get; }

        public string OnDoubleClick { set; get; }

        public string OnLoadElements { set; get; }

        /// <summary>
        /// DisplayElement and InitList fill this from the definition's DefaultSort when the
        /// definition has one.
        /// </summary>
        public SortDef DefaultSort { set; get; }

        /// <summary>
        /// Created by CreatePanels only when ShowActionDataPanel is true. Otherwise it stays null,
        /// and every member that uses it checks for null first.
        /// </summary>
        public ActionDataPanel ActionPanel { get; private set; }

        /// <summary>
        /// All checked rows reported by the grid, ignoring the single current row.
        /// </summary>
        public object[] SelectedElementsNoSingle => _kendoArchGrid.SelectedElements;

        /// <summary>
        /// A non-empty CurrentSelectedElement wins over the checked rows. For example, current [7]
        /// with checked [3,4] gives [7]; with no current row it gives [3,4].
        /// </summary>
        public object[] SelectedElements
        {
            get
            {
                var selectedRow = _kendoArchGrid.CurrentSelectedElement;
                return selectedRow.Length != 0 ? selectedRow : _kendoArchGrid.SelectedElements;
            }
        }

        /// <summary>
        /// Counts SelectedElements, so it is 1 whenever a current row is set, however many rows are
        /// checked.
        /// </summary>
        public int NumberOfElements => SelectedElements.Length;

        /// <summary>
        /// A new context bound to the current page is built on each access.
        /// </summary>
        public DynamicContext DynamicContext => new WebExecutionContext { CurrentPage = Page };

        /// <summary>
        /// With no expression given, a new one is created from the definition. The group runner is
        /// always built with a null argument.
        /// </summary>
        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            if (a_ve == null)
            {
                a_ve = ListDefinition.CreateValueExpression();
            }

            return a_ve.ExprGroup.CreateGroupRunner(null);
        }

        /// <summary>
        /// Builds a runner for the expression on top of the group runner that
        /// FillValueExpressionData returned.
        /// </summary>
        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
        {
            var ver = a_ve.CreateRunner(a_egr);
            return ver;
        }

        public DynamicValue<VersionId> Right => ListDefinition.Right;

        public IRecordSpec RecordSpec { get; }

        /// <summary>
        /// OnPreRender resets filter state when this is false and no State has been adjusted.
        /// </summary>
        public bool? WasRendered { set; get; }

        public DisplayMode DisplayMode
        {
            get
            {
                return m_DisplayMode;
            }
            // The panel's mode is updated only when the panel already exists. Panels and row
            // command buttons created later read m_DisplayMode directly.
            set
            {
                m_DisplayMode = value;

                if (ActionPanel != null)
                {
                    ActionPanel.Mode = value;
                }
            }
        }

        /// <summary>
        /// Set in LoadViewState from the serialized mode saved on the previous request. When
        /// nothing was saved it equals the current DisplayMode.
        /// </summary>
        public DisplayMode PreviousDisplayMode { get; set; }

        private InputParameters _parameters;

        public InputParameters Parameters
        {
            get => _parameters;
            // A non-null value is published in Configuration under "ListParameters". A null value
            // clears the field but leaves the earlier Configuration entry in place.
            set
            {
                _parameters = value;

                if (value == null)
                {
                    return;
                }

                Configuration.SetData("ListParameters", _parameters);
            }
        }

        /// <summary>
        /// Data bag shared with dynamic values, the action panel and the buttons. It holds "List",
        /// "ListParameters" and "ListDefinition", plus the parent element keyed by the parent
        /// structure id.
        /// </summary>
        public FormulaConfiguration Configuration { get; } = new FormulaConfiguration();

        /// <summary>
        /// True only on pages that implement IVbpBasePage and whose PopupKind is Popup or PopupEx.
        /// </summary>
        private bool IsPopup
        {
            get
            {
                var page = Page as IVbpBasePage;

                return page != null && (page.PopupKind == PopupKind.PopupEx || page.PopupKind == PopupKind.Popup);
            }
        }

        /// <summary>
        /// True when the navigation page's current control has the same ID as this control's
        /// parent.
        /// </summary>
        private bool IsMainControl
        {
            get
            {
                var p = AppPage as IVBPNavigationPage;

                return p != null && p.CurrentControl.ID == Parent.ID;
            }
        }

        /// <summary>
        /// Callback handed to the filter controller. Single throws when no data column, or more
        /// than one, has the given name.
        /// </summary>
        private IColumn FindColumn(string columnName, Guid listId)
        {
            if (ListId == null)
            {
                ListId = new VersionId(listId);
            }

            return ListDefinition.ConfigList.DataColumns.OfType<IColumn>().Single(x => x.Name == columnName);
        }

        /// <summary>
        /// Callback handed to the filter controller; it returns the Guid part of ListId.
        /// </summary>
        private Guid GetListId()
        {
            return ListId.Id;
        }

        public bool ListInitializedManually { get; set; }

        /// <summary>
        /// The getter takes a fresh snapshot each time, and the setter ignores the assigned value.
        /// </summary>
        [Obsolete]
        public ICustomListState ListStateInfo
        {
            get => SnapshotState();
            set { }
        }

        /// <summary>
        /// Set through AdjustState or InitializeList. OnPreRender applies it on the first load
        /// only.
        /// </summary>
        public ICustomListState State
        {
            get;
            private set;
        }

        public override void AdjustState(ICustomListState a_state)
        {
            State = a_state;
        }

        private KendoTemplateControl _kendoTemplateControl;
        private List<CustomEvent> m_listEvents;
        private bool m_fillOnStart;

        /// <summary>
        /// A non-empty assigned id wins. Otherwise one is built from the page's NavigationElementId
        /// and cached, which requires the page to implement IVbpBasePage, or the cast throws.
        /// </summary>
        public VersionId ListId
        {
            get
            {
                if (m_ListVersionId != null && m_ListVersionId != VersionId.Empty)
                {
                    return m_ListVersionId;
                }

                var id = ((IVbpBasePage)Page).NavigationElementId;
                return m_ListVersionId = new VersionId(id);
            }
            set { m_ListVersionId = value; }
        }

        /// <summary>
        /// Returns null until the controller has filter fields. Each non-AutoRun filter is
        /// validated before its state is saved. For example, filters [A (AutoRun), B, C] give
        /// Filters = [state of B, state of C].
        /// </summary>
        public override ICustomListState SnapshotState()
        {
            if (m_CtlController?.Fields == null)
            {
                return null;
            }

            var stateInfo = new DynamicListStateInfo { SelectedValues = new Collection<object>() };

            foreach (var id in SelectedElementsNoSingle)
            {
                stateInfo.SelectedValues.Add(id);
            }

            stateInfo.CurrentPageIndex = _kendoArchGrid.PageIndex;

            var filters = m_CtlController.Fields.SortedList;
            var tempFilters = new List<object>();

            foreach (var filter in filters)
            {
                if (filter.AutoRun)
                {
                    continue;
                }

                filter.Validate(null, null);
                // Filters that are not StandardField save null, but still take a slot, so the
                // positions stay aligned with the filter order.
                tempFilters.Add(SaveFilterState(filter));
            }

            stateInfo.Filters = tempFilters;

            return stateInfo;
        }

        /// <summary>
        /// Clears every filter through the controller. OnPreRender calls it on a first display that
        /// has no saved state.
        /// </summary>
        private void ResetState()
        {
            m_CtlController.ResetFilters();
        }

        /// <summary>
        /// Does nothing until the definition is loaded. The running index moves on only for
        /// DateField, NipField and StandardField filters, and AutoRun filters are skipped, as in
        /// SnapshotState.
        /// </summary>
        private void AdhibitState(ICustomListState value)
        {
            if (m_ListDefinition == null)
            {
                return;
            }

            //Wyzerowanie selekcji mogo spowodowa wysypywanie si listy w szczeglnychprzypadkach gdy lista ma automatyczny filtr i jest to pierwsze wywietlenie listy
            //w przypadku gdy lista ma wczone wspeczone operacje listowe i niektre lini zostay da z ewektora moe by zwrotne bysmy trzymali starej linie i to pulpit sie
            //wysypywa z tego powodu.
            //Dlatego dodoano warunek.
            if (m_ListDefinition.FillOnStart)
            {
                // The page and selection are restored only when the definition has FillOnStart
                // set, as the existing note above explains.
                _kendoArchGrid.PageIndex = value.CurrentPageIndex;
                _kendoArchGrid.SelectedElements = value.SelectedValues.ToArray();
            }

            // Przywracamy filtry
            if (m_CtlController.Fields != null)
            {
                var filters = m_CtlController.Fields.SortedList;
                var index = 0;
                foreach (var filter in filters)
                {
                    if (filter.AutoRun)
                    {
                        continue;
                    }

                    // DateField
                    if (filter is DateField)
                    {
                        var field = filter as DateField;

                        // array[0] - DataInput
                        // array[1] - CompareMode
                        var stateBuff = ((string)value.Filters[index]).Split('#');
                        field.UserInput = stateBuff[0];
                        field.CompareMode = GetCompareMode(stateBuff[1]);
                        field.IsFromViewState = true;
                        ++index;
                        continue;
                    }

                    if (filter is NipField)
                    {
                        var field = filter as NipField;

                        // array[0] - DataInput
                        // array[1] - NipType
                        var stateBuff = ((string)value.Filters[index]).Split('#');
                        // Only the input part is restored for NIP fields; the second part of the
                        // entry is not read here.
                        field.UserInput = stateBuff[0];
                        ++index;
                        continue;
                    }

                    // StandardField
                    if (filter is StandardField filterStandardField)
                    {
                        // Each standard field restores itself from whatever object its own
                        // SaveFilterState produced.
                        filterStandardField.LoadFilterState(value.Filters[index]);
                        ++index;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the field's own saved state, or null when the field is not a StandardField.
        /// </summary>
        private static object SaveFilterState(IFilterField field)
        {
            return (field as StandardField)?.SaveFilterState();
        }

        /// <summary>
        /// Unknown or null text falls back to OP.LTE. For example, "GT" maps to LTE.
        /// </summary>
        private static OP GetCompareMode(string a_strCompareMode)
        {
            switch (a_strCompareMode)
            {
                case "LTE":
                    return OP.LTE;
                case "GTE":
                    return OP.GTE;
                case "EQ":
                    return OP.EQ;
                default:
                    return OP.LTE;
            }
        }

        /// <summary>
        /// Unknown or null text maps to NipFieldType.None.
        /// </summary>
        private static NipFieldType GetNipType(string a_strNipType)
        {
            switch (a_strNipType)
            {
                case "None":
                    return NipFieldType.None;
                case "PhisicalSubject":
                    return NipFieldType.PhisicalSubject;
                case "LawSubject":
                    return NipFieldType.LawSubject;
                default:
                    return NipFieldType.None;
            }
        }

        /// <summary>
        /// Moves the current row into the checked selection and clears the current row, so
        /// SelectedElements then falls back to the checked rows. For example, current [7] becomes
        /// checked [7].
        /// </summary>
        private void ClearCurrentSelectedElement()
        {
            _kendoArchGrid.SelectedElements = _kendoArchGrid.CurrentSelectedElement;
            _kendoArchGrid.CurrentSelectedElement = null;
        }

        /// <summary>
        /// EnsureChildControls must run first, because InitList uses the filter view, the
        /// controller and the grid. A null state leaves the existing State as it is.
        /// </summary>
        public void InitializeList(ICustomListState a_ilistState)
        {
            EnsureChildControls();
            InitListAndController();

            if (a_ilistState != null)
            {
                State = a_ilistState;
            }
        }

        /// <summary>
        /// Three slots: the base state, the serialized DisplayMode and the controller state.
        /// LoadViewState reads them by the same positions, so the layout must match.
        /// </summary>
        protected override Object SaveViewState()
        {
            var state = new Object[3];

            state[0] = base.SaveViewState();
            state[1] = StringSerialization.Serialize(m_DisplayMode);
            state[2] = m_CtlController?.SaveState();
            return state;
        }

        protected override void LoadViewState(object savedState)
        {
            var vstate = (Object[])savedState;

            base.LoadViewState(vstate[0]);

            var displayMode = (string)vstate[1];
            // A null mode slot means no mode was saved, and the current DisplayMode is used
            // instead.
            PreviousDisplayMode = displayMode == null ? DisplayMode : StringSerialization.Deserialize<DisplayMode>(displayMode);

            m_CtlController?.LoadState(vstate[2]);
        }

        /// <summary>
        /// The definition is read first so the wrapper can get the mobile CSS class. Children are
        /// added in this order: base children, header table, filter view, template, grid wrapper,
        /// controller. CreatePanels adds or inserts the action panel later, during InitList.
        /// </summary>
        protected override void CreateChildControls()
        {
            var pnGridWrapper = new Panel { CssClass = "k-grid-wrapper" };

            if (ListDefinition.VerticalOnMobile)
            {
                pnGridWrapper.CssClass += " xs-vertical";
            }

            base.CreateChildControls();

            InitializeControls();

            AddListHeader();

            // The wrapper takes this control's ClientID as a static id. RenderBeginTag and
            // RenderEndTag write nothing, so the wrapper carries that id in the HTML.
            pnGridWrapper.ClientIDMode = System.Web.UI.ClientIDMode.Static;
            pnGridWrapper.ID = ClientID;
            pnGridWrapper.Controls.Add(_kendoArchGrid);
            Controls.Add(m_CtlFilterView);
            Controls.Add(KendoTemplateControl);
            Controls.Add(pnGridWrapper);
            Controls.Add(m_CtlController);
        }

        private void InitializeControls()
        {
            // The filter view keeps no view state. The controller does keep it, and it is also
            // saved in the third ViewState slot.
            m_CtlFilterView = new FilterView
            {
                ID = ID + "_ctlView",
                SearchButtonCssClass = "k-button pull-right",
                EnableViewState = false,
                InputPartToFieldRatio = 0.7
            };
            m_CtlFilterView.ResetListClick += CtlFilterView_ResetListClick;

            // The controller gets the filter view plus the FindColumn and GetListId callbacks, so
            // it can resolve columns and the list id without referencing this control's members
            // directly.
            m_CtlController = new FilterController(this)
            {
                View = m_CtlFilterView,
                EnableViewState = true,
                ID = ID + "_ctlController",
                FindColumnByName = FindColumn,
                GetListId = GetListId
            };

            _kendoArchGrid = new KendoArchGrid();
        }

        /// <summary>
        /// Raises ResetStart and then ResetEnd with one shared args object whose CallingControl is
        /// this list.
        /// </summary>
        private void CtlFilterView_ResetListClick(object sender, EventArgs @event)
        {
            var data = new ActionDataEventArgs
            {
                CallingControl = this
            };
            OnResetStart(data);
            OnResetEnd(data);
        }

        /// <summary>
        /// Builds a two-cell header row, 95% and 5% wide. No content is added here, and OnPreRender
        /// hides the table.
        /// </summary>
        private void AddListHeader()
        {
            var tbrHeader = new TableHeaderRow();
            var thcTitle = new TableHeaderCell();
            var thcActions = new TableHeaderCell();

            // Nagwek listy.
            m_tbHeaderTable.CssClass = "CSS_ConH";
            m_tbHeaderTable.CellPadding = 0;
            m_tbHeaderTable.CellSpacing = 0;
            m_tbHeaderTable.Width = new Unit(100.0, UnitType.Percentage);
            thcTitle.Width = new Unit(95.0, UnitType.Percentage);
            thcActions.Width = new Unit(5.0, UnitType.Percentage);

            tbrHeader.Cells.Add(thcTitle);
            tbrHeader.Cells.Add(thcActions);
            m_tbHeaderTable.Rows.Add(tbrHeader);

            Controls.Add(m_tbHeaderTable);
        }

        /// <summary>
        /// "List" and the parameters are published before base.OnInit. Unless the list is
        /// initialized manually, InitList is deferred to Page.InitComplete, after every control has
        /// finished its Init.
        /// </summary>
        protected override void OnInit(EventArgs @event)
        {
            Configuration.SetData("List", this);
            Configuration.SetData("ListParameters", Parameters ?? new InputParameters());

            if (!ListInitializedManually)
            {
                Page.InitComplete += List_PageInitComplete;
            }

            base.OnInit(@event);
        }

        /// <summary>
        /// Runs after base.OnLoad, so FirstTime becomes false on every postback after the first
        /// request.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            FirstTime = !FirstTime.HasValue;
        }

        /// <summary>
        /// Sequence: raise ListPreRenderStart, load the parent element, reset or restore state,
        /// stop when rights are missing, then wire custom events, fill flags, selection guards and
        /// button ids.
        /// </summary>
        protected override void OnPreRender(EventArgs @event)
        {
            OnListPreRenderStart(new ActionDataEventArgs { CallingControl = this });

            // The parent element is loaded only for a positive int ParentId. GetParentIdAsInt
            // turns numeric strings into ints, so "42" passes this test.
            if (ParentId is int && (int)ParentId > 0 && ListDefinition.ParentStructure != null)
            {
                IDataElement dataElement = DmHelper.GetDataElement(ListDefinition.ParentStructure.Id, ParentId);
                Configuration.SetData(ListDefinition.ParentStructure.Id, dataElement);
            }

            // A first display, or one not yet rendered, with no State resets the filters. A first
            // display with State restores it. Later postbacks do neither and rely on the
            // controller's ViewState.
            if ((FirstTime == true || WasRendered.HasValue && !WasRendered.Value) && State == null)
            {
                ResetState();
            }
            else if (FirstTime == true && State != null)
            {
                AdhibitState(State);
            }

            // Without rights, all children are removed and nothing further is prepared or
            // rendered.
            if (!m_HasRights)
            {
                Controls.Clear();
                return;
            }

            base.OnPreRender(@event);

            m_tbHeaderTable.Visible = false;

            // When several events share a kind, the last one wins. Both "onload" and
            // "onloadindependentofelements" go to the grid's DataLoad handler.
            foreach (var customEvent in CustomEvents)
            {
                switch (customEvent.JavaScriptControlEvent.ActionName)
                {
                    case "onclick":
                        _kendoArchGrid.Events.Click = GetEventScript(customEvent, "onclick");
                        break;
                    case "ondblclick":
                        _kendoArchGrid.Events.DoubleClick = GetEventScript(customEvent, "ondblclick");
                        break;
                    case "onload":
                    case "onloadindependentofelements":
                        _kendoArchGrid.Events.DataLoad = GetEventScript(customEvent, customEvent.JavaScriptControlEvent.ActionName);
                        break;
                }
            }

            // This only ever turns ShouldFillList on; it never switches it off here.
            if (FillOnStart)
            {
                m_CtlController.ShouldFillList = FillOnStart;
            }

            if (!m_CtlController.ListPrepared)
            {
                PrepareList();
            }

            m_CtlController.ValidateSearchControls();

            // Buttons whose action depends on a selection get a client-side guard. Those with a
            // confirmation dialog also get a generated "CanBeClicked" function that checks
            // IsElementSelected first and then the original validate function, if there is one.
            if (ActionPanel != null)
            {
                var amh = ObjectBuilder.GetInstance<IActionManagerHelper>();

                foreach (var item in ActionPanel.Controls)
                {
                    var actionButton = item as ActionDataButton;
                    if (actionButton.HideOnActionPanel) continue;
                    if (!Equals(actionButton?.Action, null) && !amh.IsActionSelectionIndependent(actionButton.Action))
                    {
                        // The guard is appended to any existing onclick. The click is cancelled
                        // when DisplaySelectionStatus returns false, for example when no row is
                        // selected or the list is empty.
                        actionButton.Attributes["onclick"] += $"if(!DisplaySelectionStatus('{GridId}', '{ListDefinition.RowNotSelectedMessage.GetValue(this)}', '{ListDefinition.RowNotSelectedMessageType}', '{ListDefinition.EmptyListMessage.GetValue(this)}'))event.preventDefault();";
                        if (actionButton.ConfirmationDialog != null)
                        {
                            var functionName = "CanBeClicked" + actionButton.ClientID;
                            var function = "function " + functionName + "() { return IsElementSelected('" + GridId + "') " + (string.IsNullOrEmpty(actionButton.ConfirmationDialog.ValidateFunction) ? ";" : "&& " + actionButton.ConfirmationDialog.ValidateFunction + "();") + " }";
                            ClientScriptProxy.Current.RegisterClientScriptBlock(this, GetType(), functionName, function, true);
                            actionButton.ConfirmationDialog.ValidateFunction = functionName;
                        }
                    }
                }
            }
            RegisterButtonClientIds();
        }

        /// <summary>
        /// Wraps the event's script in an anonymous function and turns CRLF pairs into spaces, so
        /// the script stays on one line.
        /// </summary>
        private String GetEventScript(CustomEvent customEvent, String eventType)
        {
            return "function(){" + customEvent.JavaScript.Replace("\r\n", " ") + "}";
        }

        /// <summary>
        /// Builds one VBP.extendIDs call that maps button definition ids, and the sub-action ids of
        /// composite actions, to the rendered button's ClientID. Union drops duplicate pairs.
        /// </summary>
        private void RegisterButtonClientIds()
        {
            if (ActionPanel == null)
            {
                return;
            }

            var clientIDs = "VBP.extendIDs(IDs=typeof IDs==='undefined'?{}:IDs, {"
                + string.Join(",", ActionPanel.Buttons
                    .Where(button => button.Definition != null)
                    .Select(button => $"'{button.Definition.Id}':'{button.ClientID}'")
                    .Union(ActionPanel.Buttons
                        .Select(x => new { Button = x, ActionData = x.Action as CompositeActionData })
                        .Where(x => x.ActionData != null)
                        .SelectMany(x => x.ActionData.ActionList
                            .Select(button => $"'{button.Id}':'{x.Button.ClientID}'"))))
                + "});";

            JsArgumentsHelper.AddSimpleJs(Page, clientIDs);
        }

        /// <summary>
        /// Empty on purpose, so no outer tag is rendered around the children.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Looks up the Kendo type string in the column settings for the column's data type; it is
        /// null when no setting matches.
        /// </summary>
        private static string GetDataType(ColumnDefinition columnDefinition)
        {
            return ColumnSettings.GetSettingsFor(columnDefinition.Column?.DataType)?.Type;
        }

        /// <summary>
        /// Value columns use the currency format "{0:c2}". A DataFormatString that names a
        /// validator mask returns that mask with every '0' turned into '#', for example "00-000"
        /// gives "##-###". An "M:" prefix becomes a .NET format, so "M:dd" gives "{0:dd}". Any
        /// other string is used as it is, and an empty one falls back to the column settings.
        /// </summary>
        private static string GetFormat(ColumnDefinition columnDefinition)
        {
            if (columnDefinition is ValueColumnDefinition)
            {
                return "{0:c2}";
            }

            if (!string.IsNullOrEmpty(columnDefinition.DataFormatString))
            {
                if (!Validation.Masks.TryGetValue(columnDefinition.DataFormatString, out string format))
                {
                    return columnDefinition.DataFormatString.StartsWith("M:") ? "{0:" + columnDefinition.DataFormatString.Substring(2) + "}" : columnDefinition.DataFormatString;
                }

                return format.Replace("0", "#");
            }

            return ColumnSettings.GetSettingsFor(columnDefinition.Column?.DataType)?.Format;
        }

        /// <summary>
        /// Grid options and filter scripts are built at render time, so they reflect changes made
        /// by postback events and by PreRender.
        /// </summary>
        protected override void Render(HtmlTextWriter output)
        {
            SetArchGridOptions();

            RegisterJavaScriptFilters();

            if (!string.IsNullOrEmpty(ListDefinition.JavaScriptOnPage))
            {
                JsArgumentsHelper.AddDomReady(Page, ListDefinition.JavaScriptOnPage);
            }

            base.Render(output);
        }


        /// <summary>
        /// The result is cached on this instance. The list is run again for the selected ids, and
        /// only ids still found under the loader's primary key are kept, compared as strings. For
        /// example, selected [1,2,5] with rows keyed 1 and 5 gives ["1","5"]. A null result returns
        /// an empty array and is not cached.
        /// </summary>
        public object[] GetFilteredSelectedIds()
        {
            if (m_filteredSelectedIds != null) return m_filteredSelectedIds;

            var result = AsyncListHelper.ExecuteListForSelectedElement(ListId.Id, ClientID, SelectedElements.ToList());
            var filterSelected = new List<object>();
            if (result == null) return filterSelected.ToArray();

            var key = m_ListDefinition.DataLoaderDefinition.LoaderInstance.PrimaryKey;
            var existedIds = result.Rows.OfType<DataRow>()
                .Select(row => new { row, value = row[key] })
                .Where(a => a.value != null)
                .Select(a => a.value.ToString())
                .ToArray();
            if (SelectedElements.Length > 0)
            {
                filterSelected.AddRange(existedIds.Intersect(SelectedElements.Select(i => i.ToString())));
            }

            m_filteredSelectedIds = filterSelected.ToArray();
            return m_filteredSelectedIds;
        }

        /// <summary>
        /// Collects the action buttons assigned to this column. In View mode only buttons with
        /// ReadOnlyVisibility are kept, and buttons whose IsVisible evaluates to false are left
        /// out.
        /// </summary>
        private List<CellCommand> GetRowCommands(Guid columnId, List<ActionDataButtonDefinition> buttons)
        {
            var commands = new List<CellCommand>();
            foreach (var button in buttons.Where(b => b.IsActionButton && b.ActionColumnsSelected.Contains(columnId)))
            {
                // Je li lista w trybie widoku to przyciski tylko do widoku tylko do odczytu si wywietlaj
                if ((DisplayMode != DisplayMode.View || button.ReadOnlyVisibility) &&
                    button.IsVisible.GetValueOrDefault(this, true))
                {
                    // The button control is built only to produce the final CSS class once
                    // StylesHelper has corrected the styles; the button itself is not added to the
                    // page.
                    var buttonData = new ActionDataButton(button, m_DisplayMode, UserRoles, Configuration)
                    {
                        CssClass = button.CssClass.GetValueOrDefault(this, string.Empty)
                    };

                    string function;
                    // A dynamic handler calls ArchGrids.InvokeAction, first behind a confirm
                    // dialog when its confirmation is static. Any other handler only prevents the
                    // default action.
                    if (button.OnClick is ActionDynamicHandler handler)
                    {
                        function =
                            handler.ActionData.AmIStaticConfirmation()
                                ? "function(e) { e.preventDefault(); Web.Dialog.Confirm('" +
                                    System.Web.HttpUtility.JavaScriptStringEncode(handler.ActionData.ConfirmationText.GetValue(this)) +
                                    "', '" + Localization.ConfirmationOfTheOperation +
                                    "', {'" + Localization.Cancel + "':Web.Dialog.Hide," +
                                    "'" + Localization.Ok + "':function(){Web.Dialog.Hide();ArchGrids.InvokeAction(e);}})}"
                                : "function(e) { e.preventDefault(); ArchGrids.InvokeAction(e); }";
                    }
                    else
                    {
                        function = "function(e) { e.preventDefault(); }";
                    }

                    StylesHelper.CorrectControlStyle(buttonData, StylesHelper.DefaultClasses.Button, null);
                    // The command text is HTML: the button name plus an optional icon img whose
                    // URL is resolved from the icon id.
                    string uiContent = button.Name.GetValueOrDefault(this, string.Empty);
                    if (button.IconId != null)
                    {
                        var virtualPathForImage = WebUtility.GetVirtualPathForImageId(button.IconId.Value);
                        var strImageAlign = "align=\"absmiddle\"";

                        uiContent +=
                            "<img " + strImageAlign + " src=\"" + Page.ResolveUrl(virtualPathForImage) + "\"/>";
                    }

                    // Every command carries data-breadcrumb-add="pending". A title attribute is
                    // added only when the tooltip evaluates to a non-null value.
                    var attributes = new Dictionary<string, string> { { "data-breadcrumb-add" , "pending" } };

                    var tooltip = button.ToolTip.GetValueOrDefault(this);

                    if (tooltip != null)
                    {
                        attributes["title"] = tooltip;
                    }

                    commands.Add(new CellCommand
                    {
                        Name = button.Id.ToString(),
                        Text = uiContent,
                        ClassName = buttonData.CssClass,
                        ClickFunction = function,
                        Attributes = attributes
                    });
                }
            }
            return commands;
        }

        /// <summary>
        /// Fills the complete option set that the client grid uses to load rows from
        /// AsyncList.aspx, then applies the selection column, double-click behaviour and any list
        /// state from the query string.
        /// </summary>
        private void SetArchGridOptions()
        {
            _kendoArchGrid.Options = new KendoArchGrid.ArchGridInitOptions
            {
                ControlName = UniqueID,
                ControlId = ClientID,
                Url = Page.ResolveClientUrl("~/Pages/AsyncList.aspx"),
                ListId = ListId.Id,
                SelectionMode = ListDefinition.SelectionType == SelectionType.Single ? SelectionMode.Single : SelectionMode.Multiple,
                Columns = ListDefinition.ConfigList.Columns.Cast<VisualColumnDefinition>().Select<VisualColumnDefinition, GridColumnBase>(x =>
                {
                    var type = GetDataType(x);
                    var format = GetFormat(x);
                    var commands = (x.IsActionColumn) ? GetRowCommands(x.Id, ListDefinition.ActionPanel.Buttons) : null;
                    var title = x.HeaderText.GetValue(this);

                    // A missing title, or one wrapped entirely in parentheses, becomes a single
                    // space. For example, "(id)" becomes " ".
                    if (title == null || Regex.IsMatch(title, "^\\(.*?\\)$"))
                    {
                        title = " ";
                    }
                    // Spaces become "_SP_", so "Unit price" becomes "Unit_SP_price". The schema
                    // fields below use the same rule so the two stay matched.
                    var id = x.ColumnName.Replace(" ", "_SP_");
                    // Checkbox columns become selectable columns with only a title. Every other
                    // column gets a full column definition.
                    if (!(x is ColumnWithCheckBoxesDefinition))
                        return new GridColumn
                        {
                            Sortable = x.IsSortable,
                            Field = "['" + x.ColumnName + "']",
                            Title = title,
                            Type = type,
                            Format = format,
                            Template = type == null && format != null ? ("#=window.kendo.formatGridData('" + ClientID + "','" + id + "', " + id + ")#") : x.Template,
                            CellCommands = commands,
                            Hidden = x.Hidden,
                            Width = string.Format(CultureInfo.InvariantCulture, "{0:0.00}%", x.HeaderWidth),
                            Attrbiutes = x.Horizontal == AlignHorizontal.None ? null : new CellAttributes
                            {
                                Style = new CellStyle { TextAlign = x.Horizontal.ToString().ToLower(), JustifyContent = x.HeaderHorizontalAlign.ToString().ToLower() }
                            },
                            HeaderAttributes = x.HeaderHorizontalAlign == AlignHorizontal.None ? null : new CellAttributes
                            {
                                Style = new CellStyle { TextAlign = x.HeaderHorizontalAlign.ToString().ToLower(), JustifyContent = x.HeaderHorizontalAlign.ToString().ToLower() }
                            }
                        };
                    return new SelectableGridColumn
                    {
                        Title = title
                    };
                }),
                Schema = new Schema(ListDefinition.DataLoaderDefinition.LoaderInstance.PrimaryKey,
                ListDefinition.ConfigList.Columns.Select(x => new SchemaField
                {
                    Field = x.ColumnName.Replace(" ", "_SP_"),
                    Type = GetDataType(x),
                    Format = GetFormat(x)
                })),
                Height = ListDefinition.Height,
                PageSize = ListDefinition.AllowPaging ? ListDefinition.PageSize : 0,
                VirtualScrolling = false,
                HideBottomPanel = !ListDefinition.ShowBottomPanel,
                FilterPanel = m_CtlFilterView.ClientID,
                ParentId = ParentId,
                AutoLoad = ListDefinition.FillOnStart,
                Refresh = ListDefinition.RefreshList ?? true ? ListDefinition.RefreshInterval : 0,
                HideableColumns = ListDefinition.ShowToggleBtn,
                AutoFitColumn = ListDefinition.AutoFitColumn,
                VerticalOnMobile = ListDefinition.VerticalOnMobile,
                ToolBarTemplateId = KendoTemplateControl.ClientID,
                ParentFormParameters = Parameters?.Count > 0 ? string.Join(",", Parameters.Values.Select(x => $"{x.Key}:{x.Value}")) : null
            };
            // Checkbox selection puts an extra selectable column in front of all the others.
            if (ListDefinition.SelectionType == SelectionType.CheckBox)
            {
                _kendoArchGrid.Options.Columns = _kendoArchGrid.Options.Columns.Prepend(new SelectableGridColumn());
            }

            // On relation pages, a double click posts back to the page's DoubleClickControl.
            // Otherwise a visible default action is used: popup navigation posts back to this
            // control with the action id, handled in RaisePostBackEvent, and any other action goes
            // through the breadcrumb InvokeAction.
            var relationElement = Page as IRelationElement;
            if (relationElement != null)
            {
                _kendoArchGrid.Events.DoubleClick = "function(e){__doPostBack('" + relationElement.DoubleClickControl.UniqueID + "', '')}";
            }
            else
            {
                var defaultAction = ListDefinition.DefaultAction.GetValueOrDefault(this);
                var action = ListDefinition.ActionPanel.Buttons.FirstOrDefault(x => x.Id == defaultAction);
                if (action != null)
                {
                    if (action.OnClick is ActionDynamicHandler actionHandler && action.IsVisible.GetValueOrDefault(this, true) && !action.HideOnActionList)
                    {
                        _kendoArchGrid.Events.DoubleClick = actionHandler.ActionData is INavigationArgs nav && nav.FormOpenType == FormOpenType.Popup
                            ? $"function(e){{__doPostBack('{UniqueID}', '{defaultAction}')}}"
                            : $"ArchITect.Breadcrumbs.InvokeAction('{UniqueID}', '{defaultAction}')";
                    }
                }
            }


            // List state carried in the query string for this grid index is applied only when its
            // page is above 0. It overrides the page index, selection, sort and filters set
            // earlier.
            var lp = ListParameters.ParseListsParameters(_kendoArchGrid.Index, Page.Request.QueryString);
            if (lp.Page > 0)
            {
                _kendoArchGrid.Options.SelectedIds = lp.SelectedIds;
                _kendoArchGrid.PageIndex = lp.Page;
                // Sort fields use the same bracketed field syntax as the grid columns, with "asc"
                // or "desc" as the direction.
                _kendoArchGrid.Options.Sort = lp.Sort.Values.Select(value => new
                {
                    field = "['" + value.Field + "']",
                    dir = (value.Direction == SortDirection.Ascending ? "asc" : "desc")
                }).ToArray();

                m_CtlController.FillFilters(lp.Filters);
            }
        }

        /// <summary>
        /// ArchFilters.Init goes into the page header. The Add call with each visible filter's
        /// registration script is emitted only when at least one filter is visible.
        /// </summary>
        private void RegisterJavaScriptFilters()
        {
            JsArgumentsHelper.AddHeaderScript(Page, $"InitGridFilters{ClientID}", "ArchFilters.Init('" + ClientID + "')");
            var filtersRegisterScript = m_CtlController.VisibleFilters.Cast<StandardField>().Select(x => x.GetJavaScriptRegister(true)).ToList();
            if (filtersRegisterScript.Any())
                JsArgumentsHelper.AddSimpleJs(Page, "ArchFilters.Add('" + ClientID + "',[" + string.Join(",", filtersRegisterScript) + "])");
        }

        /// <summary>
        /// The order is filter controls, then filter view controls, then action panel controls.
        /// Union removes repeated ids and keeps the first position.
        /// </summary>
        public List<string> GetTabOrderSortedControlIds()
        {
            var filtersId = m_CtlController.VisibleFilters.SelectMany(filter => filter.GetTabOrderSortedControlIds())
                                            .Union(m_CtlFilterView.GetTabOrderSortedControlIds());

            if (ActionPanel != null)
            {
                filtersId = filtersId.Union(ActionPanel.Controls.OfType<Control>().Select(control => control.ClientID));
            }

            return filtersId.ToList();
        }

        /// <summary>
        /// A GUID argument runs the matching dynamic action through IActionManager, or shows an
        /// error when no such action exists. SingleOrDefault throws if two buttons share the id. In
        /// every case the current row is then merged into the checked selection.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (Guid.TryParse(eventArgument, out Guid actionGuid))
            {
                var actionHandler = ListDefinition.ActionPanel.Buttons
                    .Where(x => x.Id == actionGuid)
                    .Select(x => x.OnClick)
                    .OfType<ActionDynamicHandler>()
                    .SingleOrDefault();

                if (actionHandler != null)
                {
                    ObjectBuilder.GetInstance<IActionManager>().Execute(actionHandler.ActionData, ContextProvider.GetContext(this));
                }
                else
                {
                    UserMessage.ShowError(string.Format(Lang.AkcjaOIdentyfikatorze0NieIstnieje, actionGuid));
                }
            }
            ClearCurrentSelectedElement();

        }
        /// <summary>
        /// "42" becomes 42 and "abc" stays unchanged. Null gives an empty string, which fails to
        /// parse, so null is returned.
        /// </summary>
        private static object GetParentIdAsInt(object parentId)
        {
            var strParentId = parentId?.ToString() ?? string.Empty;
            return int.TryParse(strParentId, out var intParentId) ? intParentId : parentId;
        }

        /// <summary>
        /// ListId is set first, because ListDefinition and everything after it are resolved from
        /// that id.
        /// </summary>
        public override void DisplayElement(ListNavigationData navigationData)
        {
            ListId = navigationData.ListId;
            ParentId = GetParentIdAsInt(navigationData.ParentId);
            ActionFilter = navigationData.ActionFilter;
            Parameters = navigationData.Parameters;
            ParentVersionId = string.Empty;
            DisplayMode = DisplayMode.Edit;
            ModifyList?.Invoke(this);
            if (ListDefinition.DefaultSort != null)
            {
                DefaultSort = ListDefinition.DefaultSort;
            }

            InitializeList(null);

            // Skipped when ShowActionDataPanel is false, since ActionPanel is then null.
            if (ActionPanel != null)
            {
                ActionPanel.Visible = IsPopup || navigationData.ShowActionPanel;
            }
        }

        /// <summary>
        /// Delegates to the controller. Callers check ListPrepared first, so the list is normally
        /// prepared once.
        /// </summary>
        private void PrepareList()
        {
            m_CtlController.PrepareList();
        }

        /// <summary>
        /// Lets external code keep values in this control's ViewState across postbacks; Add
        /// replaces an existing key.
        /// </summary>
        public void AddToViewstate(string key, object value)
        {
            ViewState.Add(key, value);
        }

        public object GetFromViewstate(string key)
        {
            return ViewState[key];
        }

        /// <summary>
        /// The table from the most recent GetDataFromList call; it stays null until one has run.
        /// </summary>
        public System.Data.DataTable LastLoadedData
        {
            get;
            private set;
        }

        /// <summary>
        /// The loader is looked up once and cached, which needs m_ListDefinition to be loaded. A
        /// non-SQL loader gives IsNotSqlList, and a blank query gives QueryIsEmpty without changing
        /// the SQL.
        /// </summary>
        public SqlSetResult TrySetSqlQuery(string sqlQuery)
        {
            var loader = m_sqlDataLoader ?? (m_sqlDataLoader = m_ListDefinition.DataLoaderDefinition.LoaderInstance as SqlDataLoader);
            if (loader == null)
            {
                return SqlSetResult.IsNotSqlList;
            }

            if (string.IsNullOrWhiteSpace(sqlQuery))
            {
                return SqlSetResult.QueryIsEmpty;
            }

            loader.Sql = sqlQuery;

            return SqlSetResult.Success;
        }

        /// <summary>
        /// Prepares the list if needed, forces ShouldFillList on, runs the list and clears the
        /// search-click flag. Without a controller it returns null with a count of 0.
        /// </summary>
        public DataTable GetDataFromList(out int itemsCount, int page)
        {
            if (m_CtlController != null)
            {
                if (!m_CtlController.ListPrepared)
                {
                    PrepareList();
                }

                m_CtlController.ShouldFillList = true;
                LastLoadedData = AsyncListHelper.ExecuteList(ListId.Id, ClientID, page, out itemsCount);

                if (m_CtlController.SearchButtonWasClicked)
                {
                    m_CtlController.SearchButtonWasClicked = false;
                }

                return LastLoadedData;
            }

            itemsCount = 0;
            return null;
        }

        /// <summary>
        /// The grid page index is reduced by one, so PageIndex 3 requests page 2 from the loader.
        /// </summary>
        public DataTable GetDataFromList(out int itemsCount)
        {
            return GetDataFromList(out itemsCount, _kendoArchGrid.PageIndex - 1);
        }

        public DataTable GetDataFromList()
        {
            int itemsCount;
            // The grid page index is reduced by one before it is passed to the loader call.
            return GetDataFromList(out itemsCount, _kendoArchGrid.PageIndex - 1);
        }

        /// <summary>
        /// Handles Page.InitComplete, subscribed in OnInit when the list is not initialized
        /// manually.
        /// </summary>
        private void List_PageInitComplete(object sender, EventArgs @event)
        {
            InitList();
        }

        /// <summary>
        /// InitList has to finish first, because InitController needs the data loader and flags it
        /// sets.
        /// </summary>
        private void InitListAndController()
        {
            InitList();
            m_CtlController.InitController(this);
        }

        /// <summary>
        /// Throws when there is no definition. An endless-scroll definition is converted in place
        /// to paging with a bottom panel and a page size of at least 10, so 0 becomes 10 and 25
        /// stays 25.
        /// </summary>
        private void InitList()
        {
            var ld = ListDefinition;

            if (ld == null)
            {
                throw new InvalidOperationException(Lang.BrakKonfiguracjiListy);
            }

            Configuration.SetData("ListDefinition", ListDefinition);

            // Lista nieskoczona.
            if (ld.AllowScrolling)
            {
                ld.AllowScrolling = false;
                ld.AllowPaging = true;
                ld.PageSize = ld.PageSize > 0 ? ld.PageSize : 10;
                ld.ShowBottomPanel = true;
            }

            m_CtlFilterView.SetGroups(ld.ConfigList.Groups);

            var listRights = ld.Right.GetValueOrDefault(this);
            // A list with no right configured is always viewable. Otherwise the rights client
            // decides, and a refusal throws UnauthorizedAccessException.
            m_HasRights = VersionId.IsNullOrEmpty(listRights) || ObjectBuilder.GetInstance<IRightsClient>().CheckRights(listRights.Id);

            if (!m_HasRights)
            {
                throw new UnauthorizedAccessException(Localization.AccessDeniedToViewTheList);
            }

            // Filtrowanie wstpne.
            m_CtlController.FillListOnStartup = ld.FillOnStart;

            if (DefaultSort == null && ListDefinition.DefaultSort != null)
            {
                DefaultSort = ListDefinition.DefaultSort;
            }
            // The search button is shown when any standard filter has no AutoRun setting or has
            // AutoRun evaluated to Off.
            var searchButtonVisible = SetBtnSearchVisible(ld);

            m_CtlFilterView.SearchButtonVisible = searchButtonVisible;
            m_CtlFilterView.ResetListButtonVisible = m_ListDefinition.ResetListVisible;

            m_CtlController.DataLoader = ld.DataLoaderDefinition.LoaderInstance;
            // AllowScrolling is already false after the conversion above, so in practice this
            // follows AllowPaging.
            m_CtlController.DataLoader.Paging = ld.AllowPaging || ld.AllowScrolling;

            CreatePanels();

            KendoTemplateControl.Title = ListDefinition.ToolbarTitle;
        }

        private bool SetBtnSearchVisible(ListDefinition listDefinition)
        {
            return listDefinition.ConfigList.FilterFields.OfType<StandardFieldFlavour>().Any(fieldFlavour =>
                fieldFlavour.AutoRun == null ||
                fieldFlavour.AutoRun.GetValue(this) == FilterAutoRunStates.Off);
        }

        /// <summary>
        /// Only builds the panel when ShowActionDataPanel is true. The panel goes to the top, is
        /// inserted at child index 1 for Bottom, or is handed to the toolbar template. A main
        /// control inside a popup always puts it at the top.
        /// </summary>
        private void CreatePanels()
        {
            if (m_ListDefinition == null)
            {
                m_ListDefinition = ListDefinition;
                if (m_ListDefinition == null)
                    return;
            }

            var isMainControlPopup = IsPopup && IsMainControl;

            if (ShowActionDataPanel)
            {
                ActionPanel = new ActionDataPanel(m_ListDefinition.ActionPanel, m_DisplayMode, UserRoles, Configuration, isMainControlPopup, this)
                {
                    StoreLastPostBack = true
                };

                 ActionPanel.CssClass += " grid-action";

                if (isMainControlPopup)
                {
                    ActionPanel.SetPanelPostion(Common.ActionFramework.Positions.Top);
                }

                ActionPanel.ActionClicked += ActionPanel_ActionClicked;

                // Tags the panel with the grid's client id under "list-id", so client code can
                // find the grid the panel belongs to.
                ActionPanel.Attributes.Data("list-id", _kendoArchGrid.ClientID);

                var fsContainer = new Panel { CssClass = "FormPanel" };
                // For Left or Both, an empty FormPanel container goes in before the action panel;
                // for Right, it goes in after it.
                if (m_ListDefinition.ListActionPanelPosition == ListActionPanelPositions.Both ||
                    m_ListDefinition.ListActionPanelPosition == ListActionPanelPositions.Left)
                {
                    Controls.Add(fsContainer);
                }

                if ((ListDefinition.ActionPanel.PanelPosition == Common.ActionFramework.Positions.Top) |
                    isMainControlPopup)
                {
                    Controls.Add(ActionPanel);
                }
                else if (ListDefinition.ActionPanel.PanelPosition == Common.ActionFramework.Positions.Bottom)
                {
                    Controls.AddAt(1, ActionPanel);
                }
                else
                {
                    KendoTemplateControl.ActionDataPanel = ActionPanel;
                }

                if (m_ListDefinition.ListActionPanelPosition == ListActionPanelPositions.Right)
                {
                    Controls.Add(new Panel { CssClass = "FormPanel" });
                }
                else if (m_ListDefinition.ListActionPanelPosition == ListActionPanelPositions.Both)
                {
                    // For Both, no trailing container is added; the panel is marked with the "hp"
                    // attribute instead.
                    ActionPanel.Attributes["hp"] = "1";
                }
            }
        }

        /// <summary>
        /// Forwards action clicks to NavigableClick subscribers, after setting this list as the
        /// calling control.
        /// </summary>
        private void ActionPanel_ActionClicked(object a_sender, ActionDataEventArgs a_event)
        {
            if (NavigableClick != null)
            {
                a_event.CallingControl = this;

                NavigableClick(a_sender, a_event);
            }
        }

        /// <summary>
        /// Raises ListPreRenderStart with this list as the sender; without subscribers nothing
        /// happens.
        /// </summary>
        public void OnListPreRenderStart(ActionDataEventArgs a_e)
        {
            if (ListPreRenderStart != null)
            {
                ListPreRenderStart(this, a_e);
            }
        }

        /// <summary>
        /// Raised by the reset-list click before ResetEnd.
        /// </summary>
        public void OnResetStart(ActionDataEventArgs a_e)
        {
            ResetStart?.Invoke(this, a_e);
        }

        /// <summary>
        /// Raised right after ResetStart, with the same args object.
        /// </summary>
        public void OnResetEnd(ActionDataEventArgs a_e)
        {
            ResetEnd?.Invoke(this, a_e);
        }
    }
}
