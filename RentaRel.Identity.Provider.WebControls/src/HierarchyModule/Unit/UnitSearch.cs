/*
 * A composite WebForms control that searches hierarchy units by criteria, lists them in a paged
 * grid and acts on the selected rows: delete, edit, show, pick a unit to merge into, or add the
 * selected units to a hierarchy. CreateChildControls builds an info panel, a SearchPanel whose
 * three templates fill this control's button and input fields, and a bottom toolbar. On first load
 * InitControl copies navigation parameters into ViewState-backed properties. After criteria
 * validate, SaveState copies the inputs and grid settings into ControlState; LoadState restores
 * them, and FindItems, called by the search panel, queries the unit services from ControlState.
 * OnPreRender binds the dropdowns, sets visibility for the current mode (add panel, Merge or
 * ShowMerged) and registers the client script. Service outcomes reach the user as messages through
 * domain-event handlers that are registered in using blocks for the length of one call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Utility;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;
using UnitEntity = Hierarchy.DomainModel.Unit;
using RentaRel.Framework;
using Hierarchy.ServiceLayer;
using Hierarchy.DomainModel;
using DomainModelEvents = Hierarchy.DomainModel.DomainEvents;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.Unit
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;

    public partial class UnitSearch : ClaimDrivenControl, IControlState<StateItemUnit>
    {
        #region Domain events handlers

        /// <summary>
        /// The message callbacks below are readonly and assigned once in the constructor, because
        /// each lambda needs this instance to call AddMessage; this one formats its string argument
        /// into the CommonHierarchies resource.
        /// </summary>
        private readonly Action<string> CommonHierarchies;

        private readonly Action MasterUnitIsNotPublished;

        private readonly Action SlaveUnitIsNotPublished;

        private readonly Action Error;

        private readonly Action DeleteSuccess;

        private readonly Action DeletePublishError;

        private readonly Action DeleteMergedError;

        /// <summary>
        /// Besides the info message, this callback sets m_addUnitResult, which m_addUnit_Click then
        /// passes back to the previous screen.
        /// </summary>
        private readonly Action AddUnitSuccess;

        private readonly Action ErrorDuringUptakingData;

        private readonly Action ErrorDuringParsingData;

        #endregion

        #region Public properties

        /// <summary>
        /// True only when the add panel is visible and the UNIQUE_UNIT_HIERARCHY app setting parses
        /// as a boolean true; a missing or unparsable setting gives false. Boolean.TryParse ignores
        /// case, so "True" or "true" counts, while "1" does not.
        /// </summary>
        public bool UniqueUnitHierarchy
        {
            get
            {
                bool l_unique;

                // The && chain short-circuits, so outside add mode the configuration is never
                // read.
                return IsAddPanelVisible &&
                    Boolean.TryParse( ConfigurationManager.AppSettings["UNIQUE_UNIT_HIERARCHY"], out l_unique ) && l_unique;
            }
        }

        /// <summary>
        /// OnInit registers this property's name with ClaimDrivenModifier. A value above 0 goes to
        /// the unit query as an account filter and hides the New button; 0 or less is passed as
        /// null.
        /// </summary>
        public int ConstraintAccountId { get; set; }

        /// <summary>
        /// The service properties resolve an instance from ObjectBuilder on every access; this
        /// class keeps no reference of its own.
        /// </summary>
        private static IUnitServices UnitServices
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<IUnitServices>(); }
        }

        private static IHierarchyServices<UnitEntity> HierarchyService
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<IHierarchyServices<UnitEntity>>(); }
        }

        private static IUnitTypeServices UnitTypeService
        {
            get { return RentaRel.Framework.ObjectBuilder.GetInstance<IUnitTypeServices>(); }
        }
        #endregion

        #region Controond control state

        /// <summary>
        /// Backing field for ControlState; IControlState&lt;StateItemUnit&gt; exposes it to
        /// whatever persists the search between requests.
        /// </summary>
        private StateItemUnit m_ControlState;
        /// <summary>
        /// The getter never returns null: if the field is unset, or was set to null, a fresh empty
        /// StateItemUnit is created and kept.
        /// </summary>
        public StateItemUnit ControlState
        {
            get
            {
                if( m_ControlState == null )
                {
                    m_ControlState = new StateItemUnit();
                }

                return m_ControlState;
            }
            set { m_ControlState = value; }
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// The flags below are stored in ViewState so they survive postbacks; a missing entry reads
        /// as false. This one marks add-to-hierarchy mode and comes from the AddUnit navigation
        /// parameter.
        /// </summary>
        protected bool IsAddPanelVisible
        {
            get { return ViewState["ADD_PANEL_VISIBLE"] != null && (bool)ViewState["ADD_PANEL_VISIBLE"]; }
            set { ViewState["ADD_PANEL_VISIBLE"] = value; }
        }

        /// <summary>
        /// Null when ViewState has no entry. In add mode BindData and m_addUnit_Click read .Value,
        /// so that mode expects a HierarchyId from navigation.
        /// </summary>
        protected int? EditedHierarchyId
        {
            get
            {
                if( ViewState["HIERARCHY_ID"] == null )
                {
                    return null;
                }

                return (int?)ViewState["HIERARCHY_ID"];
            }
            set { ViewState["HIERARCHY_ID"] = value; }
        }

        /// <summary>
        /// Optional unit inside the edited hierarchy. It is passed as nullable to
        /// AddNewItemToHierarchy, and in add mode it decides whether the info panel shows a unit
        /// name or PolishResources.Empty.
        /// </summary>
        protected int? EditedUnitId
        {
            get
            {
                if( ViewState["HIERARCHY_UNIT_ID"] == null )
                {
                    return null;
                }

                return (int?)ViewState["HIERARCHY_UNIT_ID"];
            }
            set { ViewState["HIERARCHY_UNIT_ID"] = value; }
        }

        /// <summary>
        /// Merge-selection mode: SetControlsVisbility shows Choose, and FindItems passes
        /// UnitToMergeID as the first argument of GetUnitsByParameters.
        /// </summary>
        protected bool Merge
        {
            get { return ViewState["MERGE"] != null && (bool)ViewState["MERGE"]; }
            set { ViewState["MERGE"] = value; }
        }

        /// <summary>
        /// Merged-units mode: FindItems lists units through GetMergedUnitsByParameters for
        /// MastedId, and the merge, delete and New buttons are hidden.
        /// </summary>
        protected bool ShowMerged
        {
            get { return ViewState["SHOW_MERGE"] != null && (bool)ViewState["SHOW_MERGE"]; }
            set { ViewState["SHOW_MERGE"] = value; }
        }

        /// <summary>
        /// The name of the unit being merged, shown HTML-encoded in the info panel in Merge mode;
        /// reads as an empty string when absent.
        /// </summary>
        protected string UnitName
        {
            get
            {
                if( ViewState["UnitName"] != null )
                {
                    return ViewState["UnitName"].ToString();
                }
                return "";
            }
            set
            {
                ViewState["UnitName"] = value;
            }
        }

        /// <summary>
        /// Unit id chosen in m_merge_Click and carried back as the UNIT_TO_MERGE_ID parameter;
        /// ValidateAndMerge validates it before merging it with the grid selection.
        /// </summary>
        protected int? UnitToMergeID
        {
            get
            {
                if( ViewState["UNIT_TO_MERGE_ID"] == null )
                {
                    return null;
                }

                return (int?)ViewState["UNIT_TO_MERGE_ID"];
            }
            set { ViewState["UNIT_TO_MERGE_ID"] = value; }
        }

        /// <summary>
        /// Read from the MasterId navigation parameter; only the ShowMerged query uses it.
        /// </summary>
        protected int? MastedId
        {
            get
            {
                if( ViewState["MasterId"] == null )
                {
                    return null;
                }

                return (int?)ViewState["MasterId"];
            }
            set { ViewState["MasterId"] = value; }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// A plain field, not kept in ViewState, so it starts false on every request and is set
        /// only when AddUnitSuccess fires during m_addUnit_Click.
        /// </summary>
        private bool m_addUnitResult;

        /// <summary>
        /// Cells built by CriteriaBoxTemplate that hold the Published label and dropdown, kept so
        /// SetControlsVisbility can hide the whole pair in add mode.
        /// </summary>
        private TableCell m_cell_PublishLabel;
        private TableCell m_cell_PublishControl;

        #endregion

        #region Constructor

        /// <summary>
        /// Each lambda queues a message of the given VALIDATOR_TYPE through AddMessage when its
        /// domain event raises it. The lambdas are only attached to events inside the click
        /// handlers' using blocks.
        /// </summary>
        public UnitSearch()
        {
            CommonHierarchies = a_strCommonHierarchies =>
                  this.AddMessage( string.Format( PolishResources.CommonHierarchies, a_strCommonHierarchies ), VALIDATOR_TYPE.Error );

            MasterUnitIsNotPublished = () =>
                  this.AddMessage( PolishResources.MasterUnitIsNotPublished, VALIDATOR_TYPE.Error );

            SlaveUnitIsNotPublished = () =>
                  this.AddMessage( PolishResources.SlaveUnitIsNotPublished, VALIDATOR_TYPE.Error );

            Error = () =>
                       this.AddMessage( PolishResources.ErrorOccured, VALIDATOR_TYPE.Error );

            DeleteSuccess = () =>
                 this.AddMessage( PolishResources.DeleteUnit, VALIDATOR_TYPE.Success );

            DeletePublishError = () =>
                  this.AddMessage( PolishResources.DeletePublishError, VALIDATOR_TYPE.Error );

            DeleteMergedError = () =>
                  this.AddMessage( PolishResources.DeleteMergedError, VALIDATOR_TYPE.Error );

            // The only callback with a side effect: it records success so the Add handler can
            // report it back.
            AddUnitSuccess = () =>
            {
                m_addUnitResult = true;
                this.AddMessage( PolishResources.AddRelationSuccess, VALIDATOR_TYPE.INFO );
            };


            ErrorDuringUptakingData = () =>
                  this.AddMessage( PolishResources.ErrorDuringSelectingUnitName, VALIDATOR_TYPE.Error );

            ErrorDuringParsingData = () =>
                  this.AddMessage( PolishResources.ErrorDuringParsingUnitData, VALIDATOR_TYPE.Error );

        }
        #endregion
        #region Overriden methods

        /// <summary>
        /// Builds, in order, the info panel, the search panel with its result grid, and the bottom
        /// toolbar. Fixed IDs let postback data and button events map back to the same controls on
        /// each request.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Clearing first means a repeated call does not leave a second copy of every child.
            Controls.Clear();

            base.CreateChildControls();

            #region Local variables

            TableCell l_cell;
            #endregion

            #region Info panel

            // The info panel is a table of label/value pairs for hierarchy name, edited unit and
            // action text; its visibility is decided later in SetControlsVisbility.
            m_infoPanel = new Panel();
            m_infoPanel.ID = "m_infoPanel";
            m_infoPanel.Visible = true;
            m_infoPanel.HorizontalAlign = HorizontalAlign.Left;

            Table l_table = new Table();
            l_table.CssClass = "CSS_InfoTable";

            TableRow l_row = new TableRow();
            l_cell = new TableCell();
            m_labelHierarchyName = new Label();
            m_labelHierarchyName.CssClass = "CSS_LabelInfo";
            m_labelHierarchyName.Text = PolishResources.HierarchyName + ": ";
            l_cell.Controls.Add( m_labelHierarchyName );
            l_row.Cells.Add( l_cell );

            l_cell = new TableCell();
            l_cell.CssClass = "CSS_TextInfo";
            m_HierarchyName = new Label();
            m_HierarchyName.ID = "m_HierarchyName";
            l_cell.Controls.Add( m_HierarchyName );
            l_row.Cells.Add( l_cell );

            l_table.Rows.Add( l_row );

            m_labelUnitName = new Label();
            m_labelUnitName.CssClass = "CSS_LabelInfo";
            m_labelUnitName.Text = PolishResources.EditedUnit + ": ";
            l_cell.Controls.Add( m_labelUnitName );
            l_row.Cells.Add( l_cell );

            l_cell = new TableCell();
            l_cell.CssClass = "CSS_TextInfo";
            m_UnitName = new Label();
            m_UnitName.ID = "m_UnitName";
            l_cell.Controls.Add( m_UnitName );
            l_row.Cells.Add( l_cell );

            l_table.Rows.Add( l_row );

            m_labelAction = new Label();
            m_labelAction.CssClass = "CSS_LabelInfo";
            m_labelAction.Text = PolishResources.Info;
            m_labelAction.Visible = false;
            l_cell.Controls.Add( m_labelAction );
            l_row.Cells.Add( l_cell );

            l_cell = new TableCell();
            l_cell.CssClass = "CSS_TextInfo";
            m_ActionTaken = new Label();
            m_ActionTaken.ID = "m_ActionTaken";
            m_labelAction.Visible = false;
            l_cell.Controls.Add( m_ActionTaken );
            l_row.Cells.Add( l_cell );

            l_table.Rows.Add( l_row );

            m_infoPanel.Controls.Add( l_table );


            Controls.Add( m_infoPanel );

            #endregion

            // The three templates assign m_Name, m_Type, m_publish, m_Delete, m_New and the other
            // fields on Owner when they are instantiated, so those fields stay null until the
            // search panel builds them. FindItemsDelegate is how the panel fetches each page of
            // results.
            m_searchPanel = new SearchPanel
            {
                ID = "m_searchPanel",

                CriteriaBoxTemplate = new CriteriaBoxTemplate
                {
                    Owner = this
                },

                GeneralToolbarTemplate = new GeneralToolbarTemplate
                {
                    Owner = this
                },

                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate
                {
                    Owner = this
                },

                SearchErrorDomainEvent = DomainEvents.SearchError,
                FindItemsDelegate = FindItems,

                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button"
            };

            // ValidatingCriteria can cancel the search with a message; ValidatedCriteria runs
            // SaveState so FindItems reads the just-entered criteria from ControlState.
            m_searchPanel.ValidatingCriteria += new EventHandler<ValidatingCriteriaEventArgs>( m_searchPanel_ValidatingCriteria );
            m_searchPanel.ValidatedCriteria += new EventHandler<EventArgs>( m_searchPanel_ValidatedCriteria );
            Controls.Add( m_searchPanel );

            #region Building result grid

            // Columns are bound by data field name to the DataTable that FindItems returns.
            GridControlExt l_grid = m_searchPanel.ResultGrid;

            // With Id as the data key, SelectedValues holds unit id strings, which the click
            // handlers parse or pass on as navigation parameters.
            l_grid.DataKeyField = "Id";


            GridControlColumn l_colId = new GridControlColumn();
            l_colId.Sortable = true;
            l_colId.Width = 130;
            l_colId.DataField = "PrimaryId";
            l_colId.HeaderText = PolishResources.Identifier;
            l_grid.Columns.Add( l_colId );
            // Without a sort from ControlState, the grid sorts by PrimaryId.
            l_grid.DefaultSortColumn = l_colId.DataField;

            GridControlColumn l_colName = new GridControlColumn();
            l_colName.Sortable = true;
            l_colName.Width = 340;
            l_colName.DataField = "Name";
            l_colName.HeaderText = PolishResources.UnitName;
            l_grid.Columns.Add( l_colName );

            GridControlColumn l_colCity = new GridControlColumn();
            l_colCity.Width = 120;
            l_colCity.Sortable = false;
            l_colCity.DataField = "City";
            l_colCity.HeaderText = PolishResources.City;
            l_grid.Columns.Add( l_colCity );


            // City (above) is not sortable; Type, Published and Active are.
            GridControlColumn l_colType = new GridControlColumn();
            l_colType.Width = 100;
            l_colType.Sortable = true;
            l_colType.DataField = "UnitType";
            l_colType.HeaderText = PolishResources.Type;
            l_grid.Columns.Add( l_colType );

            // Published and Active cells show the Yes/No text written by ChangeColumnsText, not
            // raw booleans.
            GridControlColumn l_colPublished = new GridControlColumn();
            l_colPublished.Width = 70;
            l_colPublished.Sortable = true;
            l_colPublished.DataField = "Published";
            l_colPublished.HeaderText = PolishResources.PublishedShort;
            l_grid.Columns.Add( l_colPublished );

            GridControlColumn l_colActive = new GridControlColumn();
            l_colActive.Width = 50;
            l_colActive.Sortable = true;
            l_colActive.DataField = "Active";
            l_colActive.HeaderText = PolishResources.ActiveShort;
            l_grid.Columns.Add( l_colActive );
            #endregion

            #region General toolbar

            // Bottom toolbar: Back, Choose and the merge confirmation dialog share one
            // right-aligned cell. Back and Choose start hidden and are shown by
            // SetControlsVisbility.
            Table l_toolbarTable = new Table();
            l_toolbarTable.Width = new Unit( 100, UnitType.Percentage );
            l_row = new TableRow();

            l_cell = new TableCell();
            l_cell.HorizontalAlign = HorizontalAlign.Right;

            m_back = new Button();
            m_back.ID = "m_back";
            m_back.Text = PolishResources.Back;
            m_back.Visible = false;
            m_back.CssClass = "CSS_Button";
            m_back.Click += new EventHandler( m_back_Click );
            l_cell.Controls.Add( m_back );

            l_row.Cells.Add( l_cell );


            m_choose = new Button();
            m_choose.ID = "m_choose";
            m_choose.Text = PolishResources.Choose;
            m_choose.Visible = false;
            m_choose.CssClass = "CSS_Button";
            m_choose.Click += new EventHandler( m_choose_Click );

            // UsePostBack makes the dialog post back. BindData sets its ElementID to m_choose's
            // client id on each render.
            m_confirmMerging = new DialogBoxControl();
            m_confirmMerging.UsePostBack = true;
            m_confirmMerging.ID = "m_confirmMerging";
            m_confirmMerging.Visible = true;
            m_confirmMerging.OKText = PolishResources.Yes;
            m_confirmMerging.CancelText = PolishResources.Cancel;
            m_confirmMerging.Title = PolishResources.Confirm;
            m_confirmMerging.Text = PolishResources.MergeUnitConfirm;
            m_confirmMerging.Type = eDialogType.Confirm;
            m_confirmMerging.BoxHeight = 200;
            m_confirmMerging.BoxWidth = 350;
            m_confirmMerging.Draggable = false;
            m_confirmMerging.Resizable = false;

            l_cell.Controls.Add( m_choose );
            l_cell.Controls.Add( m_confirmMerging );
            l_row.Cells.Add( l_cell );

            l_toolbarTable.Rows.Add( l_row );
            Controls.Add( l_toolbarTable );

            #endregion
        }

        /// <summary>
        /// Registers ConstraintAccountId with ClaimDrivenModifier under claim VIP_HUNT_LCL_EDT and
        /// an account-unit restriction expression, before any state is loaded.
        /// </summary>
        protected override void OnInit( EventArgs e )
        {
            base.OnInit( e );

            // The property is named by string, so renaming ConstraintAccountId requires changing
            // this literal too.
            ClaimDrivenModifier.AddControlToModify( this.ClientID, "ConstraintAccountId", new ClaimsDrivenModifierExpression
                                ("VIP_HUNT_LCL_EDT", ExpressionType.ClaimAccountUnitRestriction) );

        }

        /// <summary>
        /// BindData must run before SetControlsVisbility, because the latter overrides label text
        /// and visibility; the script goes last and is registered only once per page.
        /// </summary>
        protected override void OnPreRender( EventArgs e )
        {
            base.OnPreRender( e );
            BindData();
            SetControlsVisbility();
            RegisterChangeActiveScript();

            // Runs after SetControlsVisbility, so the Show button stays hidden in every mode.
            m_Show.Visible = false;
        }


        /// <summary>
        /// Base visibility comes from IsAddPanelVisible, and then the Merge and ShowMerged blocks
        /// override it. If both flags are set, ShowMerged runs second and wins on shared controls;
        /// for example m_choose ends up hidden.
        /// </summary>
        private void SetControlsVisbility()
        {
            m_infoPanel.Visible = IsAddPanelVisible;

            m_addUnitPanel.Visible = IsAddPanelVisible;
            m_editUnitPanel.Visible = !IsAddPanelVisible;

            // New shows only outside add mode, with no account constraint (below 1), no
            // application constraints and neither an edited hierarchy nor an edited unit. For
            // example, ConstraintAccountId 5 or EditedHierarchyId 3 hides it.
            m_New.Visible = !IsAddPanelVisible && this.ConstraintAccountId < 1 && this.ConstraintApplications.Length < 1
                                && !EditedHierarchyId.HasValue && !EditedUnitId.HasValue;

            m_back.Visible = IsAddPanelVisible;
            // Multiselect in add mode lets m_addUnit_Click add several selected units in one loop.
            m_searchPanel.ResultGrid.Multiselect = IsAddPanelVisible;


            // The Published filter is hidden in add mode; SaveState then stores "true" and
            // FindItems forces published=true, so only published units can be added.
            m_publish.Visible = !IsAddPanelVisible;
            m_cell_PublishControl.Visible = !IsAddPanelVisible;
            m_cell_PublishLabel.Visible = !IsAddPanelVisible;



            // Merge mode reuses the info panel to show the unit being merged and a "select unit"
            // action text, hiding the hierarchy row.
            if( Merge )
            {
                m_choose.Visible = true;
                m_back.Visible = true;

                m_merge.Visible = false;
                m_editUnitPanel.Visible = false;

                m_infoPanel.Visible = true;
                m_UnitName.Text = TextHtmlEncoder.HtmlEncodeForLabel( UnitName );
                m_labelHierarchyName.Visible = false;
                m_HierarchyName.Visible = false;
                m_ActionTaken.Visible = true;
                m_ActionTaken.Text = PolishResources.SelectUnit;
                m_labelAction.Visible = true;

                m_New.Visible = false;

            }
            // ShowMerged hides merge, delete and New, and keeps the edit panel visible; the info
            // panel ends up hidden.
            if( ShowMerged )
            {
                m_choose.Visible = false;
                m_back.Visible = true;

                m_merge.Visible = false;
                m_editUnitPanel.Visible = false;
                m_infoPanel.Visible = true;
                m_editUnitPanel.Visible = true;
                m_Delete.Visible = false;
                m_New.Visible = false;
                m_infoPanel.Visible = false;
            }

            // Registers EditedHierarchyId and EditedUnitId with ClaimDrivenModifier under the same
            // claim, using the hierarchy and unit restriction expressions. This happens on every
            // PreRender.
            ClaimDrivenModifier.AddControlToModify( ClientID, "EditedHierarchyId",
                        new ClaimsDrivenModifierExpression( "VIP_HUNT_LCL_EDT", ExpressionType.ClaimHierarchyRestriction ) );

            ClaimDrivenModifier.AddControlToModify( ClientID, "EditedUnitId",
                        new ClaimsDrivenModifierExpression( "VIP_HUNT_LCL_EDT", ExpressionType.ClaimUnitRestriction ) );
        }

        /// <summary>
        /// Reads navigation parameters into the ViewState properties, but only on the first load.
        /// Each value is applied only if its key is present and it parses; otherwise the property
        /// keeps its prior value (null or false on first load). For example, Merge=yes fails
        /// Boolean.TryParse, so Merge stays false.
        /// </summary>
        public override void InitControl( QueryArgNavigation a_NavigationArg )
        {
            base.InitControl( a_NavigationArg );

            // On postback the ViewState values from the first load are kept rather than
            // overwritten from navigation.
            if( Page.IsPostBack )
            {
                return;
            }

            #region Conversion of values

            // An AddUnit key that is present but unparsable turns add mode off.
            if( a_NavigationArg.Params.ContainsKey( "AddUnit" ) )
            {
                bool l_bool;
                IsAddPanelVisible = Boolean.TryParse( a_NavigationArg.Params["AddUnit"], out l_bool ) && l_bool;
            }


            // l_result is shared by both id parses; TryParse resets it on failure, but each
            // property is assigned only in its success branch.
            int l_result = 0;
            int unitId = 0;
            int unitMergedID = 0;
            bool merge = false;
            bool showMerged = false;

            // Ids come in as strings; "12" sets EditedHierarchyId to 12, while "" or "x" leaves it
            // unset.
            if( a_NavigationArg.Params.ContainsKey( "HierarchyId" ) &&
                int.TryParse( a_NavigationArg.Params["HierarchyId"], out l_result ) )
            {
                EditedHierarchyId = l_result;
            }

            if( a_NavigationArg.Params.ContainsKey( "UnitId" ) && int.TryParse( a_NavigationArg.Params["UnitId"], out l_result ) )
            {
                EditedUnitId = l_result;
            }
            if( a_NavigationArg.Params.ContainsKey( "Merge" ) && Boolean.TryParse( a_NavigationArg.Params["Merge"], out merge ) )
            {
                Merge = merge;
            }
            if( a_NavigationArg.Params.ContainsKey( "ShowMerged" ) && Boolean.TryParse( a_NavigationArg.Params["ShowMerged"], out showMerged ) )
            {
                ShowMerged = showMerged;
            }
            if( a_NavigationArg.Params.ContainsKey( "UnitName" ) )
            {
                UnitName = a_NavigationArg.Params["UnitName"];
            }
            if( a_NavigationArg.Params.ContainsKey( "UNIT_TO_MERGE_ID" ) && int.TryParse( a_NavigationArg.Params["UNIT_TO_MERGE_ID"], out unitId ) )
            {
                UnitToMergeID = unitId;
            }
            if( a_NavigationArg.Params.ContainsKey( "MasterId" ) && int.TryParse( a_NavigationArg.Params["MasterId"], out unitMergedID ) )
            {
                MastedId = unitMergedID;
            }

            #endregion
        }

        /// <summary>
        /// Copies ControlState back into the criteria inputs and grid settings.
        /// </summary>
        protected override void LoadState()
        {
            base.LoadState();

            m_Name.Text = ControlState.Name;
            m_IdUnit.Text = ControlState.Ident;
            m_IdUnit2.Text = ControlState.IdentSecond;
            m_City.Text = ControlState.City;
            m_Street.Text = ControlState.Street;
            m_Type.SelectedValue = ControlState.TypeSelectedValue;
            m_Active.SelectedValue = ControlState.ActiveSelectedValue;
            m_publish.SelectedValue = ControlState.PublishedSelectedValue;

            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            GridControlExt l_grid = m_searchPanel.ResultGrid;

            // The sort order is overwritten only when a direction was saved; null keeps the grid's
            // current order.
            l_grid.SortOrder = ControlState.IsSortingAscending.HasValue
                ? ControlState.IsSortingAscending.Value ? "asc" : "desc"
                : l_grid.SortOrder;
            l_grid.SortName = ControlState.SortByField;

            if( !String.IsNullOrEmpty( ControlState.GridSelectedItem ) )
            {
                l_grid.SetSelectedValue( ControlState.GridSelectedItem );
            }

            // RecordPerPage and CurrentPage are applied only when above 0, so a saved 0 or null
            // keeps the grid's defaults.
            if( ControlState.RecordPerPage.HasValue )
            {
                if( ControlState.RecordPerPage.Value > 0 )
                {
                    l_grid.RecordPerPage = ControlState.RecordPerPage;
                }
            }

            if( ControlState.CurrentPage.HasValue )
            {
                if( ControlState.CurrentPage.Value > 0 )
                {
                    l_grid.CurrentPage = ControlState.CurrentPage;
                }
            }
        }

        /// <summary>
        /// Snapshot of the criteria inputs and grid settings into ControlState, taken after
        /// criteria validation so FindItems queries with the latest values.
        /// </summary>
        protected override void SaveState()
        {
            base.SaveState();

            ControlState.Name = m_Name.Text;
            ControlState.Ident = m_IdUnit.Text;
            ControlState.IdentSecond = m_IdUnit2.Text;
            ControlState.City = m_City.Text;
            ControlState.Street = m_Street.Text;
            ControlState.TypeSelectedValue = m_Type.SelectedValue;
            ControlState.ActiveSelectedValue = m_Active.SelectedValue;
            // When the Published dropdown is hidden (add mode), "true" is stored instead of its
            // value, matching the published-only filter FindItems applies in that mode.
            ControlState.PublishedSelectedValue = m_publish.Visible ? m_publish.SelectedValue : "true";
            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

            GridControlExt l_grid = m_searchPanel.ResultGrid;

            ControlState.SortByField = l_grid.SortName;

            // Null when the grid has no sort order; "asc" in any letter case counts as ascending,
            // and any other value such as "desc" as descending.
            ControlState.IsSortingAscending = l_grid.SortOrder == null
                                                  ? (bool?)null
                                                  : l_grid.SortOrder.Equals( "asc",
                                                                             StringComparison.OrdinalIgnoreCase );

            ControlState.RecordPerPage = l_grid.RecordPerPage;
            // Only the first selected id is kept, so a multiselection in add mode is not restored
            // after reload.
            ControlState.GridSelectedItem = l_grid.SelectedValues.Count > 0 ? l_grid.SelectedValues[0] : null;
            ControlState.CurrentPage = l_grid.CurrentPage;
        }
        #endregion

        #region Private helper methods

        /// <summary>
        /// Removes the custom attributes of the first selected unit before m_Delete_Click deletes
        /// the unit itself. When no attribute control loads, nothing is done.
        /// </summary>
        private void DeleteAttributes()
        {
            IAttributeControl l_ctrl = AttributeControlLoader.LoadAttributeControl();

            if( l_ctrl != null )
            {
                // Attributes are keyed by the GUID of the unit entity type plus the unit id.
                l_ctrl.ObjectType = AttributeControlConfig.GetGuid( typeof( UnitEntity ) );
                l_ctrl.ObjectId = Convert.ToInt32( m_searchPanel.ResultGrid.SelectedValues[0] );
                l_ctrl.RemoveAttributes();
            }
        }


        /// <summary>
        /// Rewrites the Active and Published cells as localized Yes/No in place. A value that does
        /// not parse as a boolean becomes No: "True" gives Yes, while "1" or a DBNull (whose
        /// ToString is "") gives No. A missing column is skipped.
        /// </summary>
        private static void ChangeColumnsText( DataTable a_unitDT )
        {
            if( a_unitDT.Columns["Active"] != null )
            {
                foreach( DataRow l_row in a_unitDT.Rows )
                {
                    bool l_active;
                    // The TryParse result is ignored; l_active stays false on failure, which is
                    // what maps bad values to No.
                    Boolean.TryParse( l_row["Active"] != null
                                                   ? l_row["Active"].ToString()
                                                   : "", out l_active );


                    l_row["Active"] = l_active
                                            ? PolishResources.Yes
                                            : PolishResources.No;
                }
            }


            if( a_unitDT.Columns["Published"] != null )
            {
                foreach( DataRow l_row in a_unitDT.Rows )
                {
                    bool l_published;
                    Boolean.TryParse( l_row["Published"] != null
                                                   ? l_row["Published"].ToString()
                                                   : "", out l_published );


                    l_row["Published"] = l_published
                                            ? PolishResources.Yes
                                            : PolishResources.No;
                }
            }
        }

        /// <summary>
        /// Register java script for Active/Passive option
        /// </summary>
        private void RegisterChangeActiveScript()
        {
            // Builds the client function ChangeActiveOptions, which m_publish calls on change
            // (OnChangeClient). Selecting unpublished forces Active to 'false' and disables it;
            // any other choice re-enables Active and resets it to '-1' (all). BindData applies the
            // same rule on the server.
            StringBuilder l_script = new StringBuilder();

            l_script.Append( "<script>" );
            l_script.Append( "function ChangeActiveOptions()" );
            l_script.Append( "{" );

            l_script.AppendFormat( "var selected = {0}.VFW_getSelectedDDL();", CreateJsControlReference( m_publish.ClientID ) );


            // AppendLine adds line breaks only at the branches; the rest of the script is emitted
            // on one line.
            l_script.AppendLine( "if (selected=='false') {" );
            l_script.AppendFormat( "{0}.VFW_setSelectedDDL('false');", CreateJsControlReference( m_Active.ClientID ) );
            l_script.AppendFormat( "{0}.VFW_setEnableDDL(false);", CreateJsControlReference( m_Active.ClientID ) );
            l_script.AppendLine( "} else {" );
            l_script.AppendFormat( "{0}.VFW_setEnableDDL(true);", CreateJsControlReference( m_Active.ClientID ) );
            l_script.AppendFormat( "{0}.VFW_setSelectedDDL('-1');", CreateJsControlReference( m_Active.ClientID ) );


            l_script.Append( "}" );



            l_script.Append( "}" );
            l_script.Append( "</script>" );

            // The registration check keeps the script block from being emitted twice per page.
            if( !Page.ClientScript.IsClientScriptBlockRegistered( "ChangeActiveOptions" ) )
            {

                Page.ClientScript.RegisterClientScriptBlock( GetType(), "ChangeActiveOptions", l_script.ToString() );
            }

        }

        /// <summary>
        /// Wraps a client id in a jQuery id selector; for example, "ctl_m_publish" becomes
        /// "$('#ctl_m_publish')".
        /// </summary>
        private static string CreateJsControlReference( string a_control )
        {
            return string.Format( "$('#{0}')", a_control );
        }

        /// <summary>
        /// Runs on every PreRender: adds the dropdown options (the default "-1" means all),
        /// restores Published, Active and Type from ControlState, fills the add-mode labels and
        /// attaches the confirmation dialogs to their buttons.
        /// </summary>
        private void BindData()
        {

            m_Active.AddOptionDefault( "-1", PolishResources.All );
            m_Active.AddOption( "true", PolishResources.Yes );
            m_Active.AddOption( "false", PolishResources.No );

            m_publish.AddOptionDefault( "-1", PolishResources.All );
            m_publish.AddOption( "true", PolishResources.Yes );
            m_publish.AddOption( "false", PolishResources.No );

            // Server side of the ChangeActiveOptions rule: when Published is "false", Active is
            // fixed to "false" and disabled; otherwise the saved Active choice is restored.
            m_publish.SelectedValue = ControlState.PublishedSelectedValue;
            if( m_publish.SelectedValue == "false" )
            {
                m_Active.SelectedValue = "false";
                m_Active.Enabled = false;
            }
            else
            {
                m_Active.SelectedValue = ControlState.ActiveSelectedValue;
            }

            // In add mode the info panel shows the edited unit's name (or Empty when there is
            // none) and the hierarchy name. Both names are HTML-encoded before going into the
            // labels.
            if( IsAddPanelVisible )
            {
                if( EditedUnitId.HasValue )
                {
                    UnitDT l_units = UnitServices.GetUnitById( EditedUnitId.Value );
                    m_UnitName.Text = TextHtmlEncoder.HtmlEncodeForLabel( l_units.Name );
                }
                else
                {
                    m_UnitName.Text = PolishResources.Empty;
                }

                // Add mode reads EditedHierarchyId.Value here, so it depends on InitControl having
                // received HierarchyId.
                HierarchyDT l_hierarchy = HierarchyService.GetHierarchyById( EditedHierarchyId.Value );

                m_HierarchyName.Text = TextHtmlEncoder.HtmlEncodeForLabel( l_hierarchy.Name );
                m_publish.SelectedValue = "true";
            }


            // Type options use the unit type Id as value and Symbol as text; FindItems parses the
            // selected value as a Guid.
            m_Type.AddOptionDefault( "-1", PolishResources.All );
            m_Type.DataSource = GetUnitTypes();
            m_Type.DataValueField = "Id";
            m_Type.DataTextField = "Symbol";
            m_Type.SelectedValue = ControlState.TypeSelectedValue;
            // The dialogs are tied to the delete and choose buttons by client id, which exists
            // only once those buttons are built.
            m_confirm.ElementID = m_Delete.ClientID;
            m_confirmMerging.ElementID = m_choose.ClientID;
        }

        /// <summary>
        /// Fetches unit types for the Type dropdown: only the third filter argument is set (true),
        /// the total count is discarded, and the result is converted to a DataTable for binding.
        /// </summary>
        private static DataTable GetUnitTypes()
        {
            int totalCount;
            // The IEnumerable is handed straight to GetDataTableUnitTypes without being enumerated
            // here.
            IEnumerable<UnitTypeDT> l_unitTypes =
                UnitTypeService.GetUnitTypesByParameters( null, null, true, null, null,
                                                          null, null, out totalCount );

            return UnitTypeService.GetDataTableUnitTypes( l_unitTypes );
        }

        /// <summary>
        /// Deletes the selected unit only when it is neither published nor merged; attributes are
        /// removed first, then the unit. Four handlers are registered for the length of the call,
        /// and the nested usings unregister them in reverse order.
        /// </summary>
        private void m_Delete_Click( object sender, EventArgs e )
        {
            if( m_searchPanel.IsRowSelected() )
            {
                using( DomainEvents.ActionSuccess.Register( DeleteSuccess ) )
                {
                    using( DomainEvents.Error.Register( Error ) )
                    {
                        using( DomainEvents.DeleteMergedError.Register( DeleteMergedError ) )
                        {
                            using( DomainEvents.DeletePublishError.Register( DeletePublishError ) )
                            {
                                // The selected id string is converted separately for each service
                                // call; Convert.ToInt32 throws FormatException on a non-numeric
                                // id.
                                if( !UnitServices.IsPublish( Convert.ToInt32( m_searchPanel.ResultGrid.SelectedValues[0] ) ) &&
                                    !UnitServices.IsMerged( Convert.ToInt32( m_searchPanel.ResultGrid.SelectedValues[0] ) ) )
                                {
                                    DeleteAttributes();

                                    UnitServices.RemoveUnit( Convert.ToInt32( m_searchPanel.ResultGrid.SelectedValues[0] ) );

                                    // Clearing the selection keeps the grid and ControlState from
                                    // pointing at the deleted row.
                                    m_searchPanel.ResultGrid.SelectedValues.Clear();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts a merge: navigates under key "UnitMerge" with UNIT_TO_MERGE_ID, UnitName and
        /// Merge=True, the same keys InitControl reads to enter Merge mode. The unit name is loaded
        /// from the service by the parsed id.
        /// </summary>
        private void m_merge_Click( object sender, EventArgs e )
        {
            using( DomainEvents.ErrorDuringSelectingData.Register( ErrorDuringUptakingData ) )
            {
                if( m_searchPanel.IsRowSelected() )
                {
                    // Parameter values are strings, so true.ToString() gives "True", which
                    // Boolean.TryParse in InitControl accepts.
                    var l_args = new QueryArgNavigation();
                    l_args.Params.Add( "UNIT_TO_MERGE_ID", m_searchPanel.ResultGrid.SelectedValues[0] );

                    using( DomainEvents.Error.Register( Error ) )
                    {
                        int result = - 1;
                        int.TryParse( m_searchPanel.ResultGrid.SelectedValues[0], out result );
                        if( result != - 1 )
                        {
                            UnitDT unit = UnitServices.GetUnitById( result );
                            l_args.Params.Add( "UnitName", unit.Name );

                            l_args.Params.Add( "Merge", true.ToString() );
                            l_args.Key = "UnitMerge";
                            MoveNext( l_args );
                        }
                        else
                            DomainEvents.ErrorDuringSelectingData.Raise();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the selected unit for editing: key "UnitEdit", with ID and Editable=True.
        /// </summary>
        private void m_Edit_Click( object sender, EventArgs e )
        {
            if( m_searchPanel.IsRowSelected() )
            {
                var l_args = new QueryArgNavigation();
                l_args.Params.Add( "ID", m_searchPanel.ResultGrid.SelectedValues[0] );
                l_args.Params.Add( "Editable", true.ToString() );
                l_args.Key = "UnitEdit";

                MoveNext( l_args );
            }
        }


        /// <summary>
        /// New unit: an empty ID with Editable=True and no navigation key.
        /// </summary>
        private void m_New_Click( object sender, EventArgs e )
        {
            var l_args = new QueryArgNavigation();
            l_args.Params.Add( "ID", "" );
            l_args.Params.Add( "Editable", true.ToString() );

            MoveNext( l_args );
        }

        /// <summary>
        /// Read-only view: the same parameters as Edit but with Editable=False and no key.
        /// </summary>
        private void m_Show_Click( object sender, EventArgs e )
        {
            if( m_searchPanel.IsRowSelected() )
            {
                var l_args = new QueryArgNavigation();
                l_args.Params.Add( "ID", m_searchPanel.ResultGrid.SelectedValues[0] );
                l_args.Params.Add( "Editable", false.ToString() );

                MoveNext( l_args );
            }
        }

        /// <summary>
        /// Goes back with an empty argument set when a hierarchy is being edited, and with null
        /// otherwise.
        /// </summary>
        private void m_back_Click( object sender, EventArgs e )
        {
            QueryArgNavigation l_args = null;

            if( EditedHierarchyId.HasValue )
            {
                l_args = new QueryArgNavigation();
            }

            MovePrev( l_args );
        }

        /// <summary>
        /// Completes a merge started by m_merge_Click. Every path through ValidateAndMerge stores
        /// exactly one message callback on the event, and RaiseMessage is called only after that.
        /// </summary>
        private void m_choose_Click( object sender, EventArgs e )
        {
            // A local event instance, so the callback lives only for this click.
            var l_event = new global::DomainModelEvents.DomainEvent();
            ValidateAndMerge( l_event );
            l_event.RaiseMessage();
        }

        /// <summary>
        /// Both identifiers are validated before either result is checked, so both service calls
        /// always run. The unit chosen on the earlier screen (UnitToMergeID) is reported first if
        /// both are invalid. mergedUnitId and mergedToId are set by the validation
        /// (out parameters).
        /// </summary>
        private void ValidateAndMerge( global::DomainModelEvents.DomainEvent actionMessage )
        {
            // The -1 defaults are replaced by the out values of the validation calls.
            int mergedUnitId = - 1;
            int mergedToId = - 1;

            Tuple<bool, string> UnitIdAndMesage = UnitServices.ValidateUnitIDAndGetMessage( UnitToMergeID, out mergedUnitId );

            Tuple<bool, string> UnitToMergeIdAndMesage = UnitServices.ValidateUnitIDAndGetMessage( m_searchPanel.ResultGrid.SelectedValues[0],
                                                                                    out mergedToId );

            if( !UnitIdAndMesage.Item1 )
            {
                SetMessageEvent( false, actionMessage, UnitIdAndMesage.Item2 );

                return;
            }

            if( !UnitToMergeIdAndMesage.Item1 )
            {
                SetMessageEvent( false, actionMessage, UnitToMergeIdAndMesage.Item2 );

                return;
            }

            // Runs only after both ids validated; the validated ids, not the raw strings, are
            // merged.
            Tuple<bool, string> MergeUnitsAndGetMessage = UnitServices.MergeUnitsAndGetMessage(
                                                                                    mergedUnitId,
                                                                                    mergedToId );
            bool editionSuccess = MergeUnitsAndGetMessage.Item1;
            string message = MergeUnitsAndGetMessage.Item2;

            // Success gives a Success message, and failure an Error message with the service's
            // text.
            SetMessageEvent( editionSuccess, actionMessage, message );

        }

        /// <summary>
        /// Adds every selected unit to EditedHierarchyId under EditedUnitId (null means no parent
        /// unit given), then returns to the previous screen with AddUnitResult. Nothing happens
        /// without a selection.
        /// </summary>
        private void m_addUnit_Click( object sender, EventArgs e )
        {
            if( m_searchPanel.IsRowSelected() )
            {
                using( DomainEvents.Error.Register( Error ) )
                {
                    using( DomainEvents.ActionSuccess.Register( AddUnitSuccess ) )
                    {
                        // Ids are converted one by one, so a bad id stops the loop after the
                        // earlier units were already added.
                        foreach( var l_el in m_searchPanel.ResultGrid.SelectedValues )
                        {
                            HierarchyService.AddNewItemToHierarchy( EditedHierarchyId.Value, EditedUnitId,
                                                                     Convert.ToInt32( l_el ) );
                        }
                    }
                }


                // The handlers are already unregistered at this point; m_addUnitResult turns into
                // "True" if any add raised ActionSuccess, and "False" otherwise.
                var queryArgs = new QueryArgNavigation();
                queryArgs.Params.Add( "AddUnitResult", m_addUnitResult.ToString() );

                MovePrev( queryArgs );
            }
        }

        /// <summary>
        /// The "as" cast yields null when the current user is not a UserInfo.
        /// </summary>
        protected UserInfo CurrentUser
        {
            get { return AuthorizationProviderFactory.CurrentUser as UserInfo;}
        }

        /// <summary>
        /// Evaluated on every access. A null CurrentUser makes GetConstraintsApplications throw
        /// ArgumentNullException, and a user with no constraints gives an empty array.
        /// </summary>
        protected int[] ConstraintApplications
        {
            get
            {
                return UserInfoExtensions.GetConstraintsApplications( CurrentUser );
            }
        }

        /// <summary>
        /// Data source for the search panel, called with paging and sort arguments. Filters come
        /// from ControlState, where "-1" means no filter. The mode picks the query: Merge,
        /// ShowMerged or a plain search. The result is converted to a DataTable, and its Active and
        /// Published text is localized.
        /// </summary>
        private DataTable FindItems( int? a_firstIndex, int? a_maxCount, string a_sortedProperty,
                                                  bool? a_sortAscending, out int a_allItemCount )
        {
            // Type values come from GetUnitTypes ids; a value that is not "-1" must parse as a
            // Guid.
            Guid? unitType = ControlState.TypeSelectedValue != "-1"
                                 ? new Guid( ControlState.TypeSelectedValue )
                                 : (Guid?)null;
            bool active;
            Boolean.TryParse( ControlState.ActiveSelectedValue, out active );
            // "-1" gives null (any); "true" gives true; any other value gives false, since
            // TryParse leaves active false on failure.
            bool? actveParam = ControlState.ActiveSelectedValue == "-1" ? (bool?)null : active;

            bool published;
            Boolean.TryParse( ControlState.PublishedSelectedValue, out published );
            bool? publishedParam = ControlState.PublishedSelectedValue == "-1" ? (bool?)null : published;

            // Add mode always searches only published units, whatever the filter says.
            if( IsAddPanelVisible )
            {
                publishedParam = true;
            }

            IEnumerable<UnitDT> l_units;

            // Merge mode passes UnitToMergeID as the first argument and keeps the account and
            // application constraints; the plain search passes null there.
            if( Merge )
            {
                l_units = UnitServices.GetUnitsByParameters(UnitToMergeID, ControlState.Name,
                        ControlState.Ident, ControlState.IdentSecond,null, ControlState.City,
                         ControlState.Street, unitType, actveParam, publishedParam,
                         EditedHierarchyId, this.UniqueUnitHierarchy, this.ConstraintAccountId > 0
                                ? this.ConstraintAccountId : (int?)null,
                                ConstraintApplications,
                         a_firstIndex, a_maxCount,  a_sortedProperty, a_sortAscending, out a_allItemCount);
            }
            else if( ShowMerged )
            {

                // ShowMerged queries by MastedId and passes neither the account nor the
                // application constraints.
                l_units = UnitServices.GetMergedUnitsByParameters( MastedId, ControlState.Name,
                                                                    ControlState.Ident,
                                                                    ControlState.IdentSecond,
                                                                     null,
                                                                   ControlState.City, ControlState.Street, unitType,
                                                                   actveParam, publishedParam,
                                                                   EditedHierarchyId, this.UniqueUnitHierarchy,
                                                                   a_firstIndex, a_maxCount,
                                                                   a_sortedProperty, a_sortAscending, out a_allItemCount );
            }
            else
            {
                l_units = UnitServices.GetUnitsByParameters(null, ControlState.Name,
                        ControlState.Ident, ControlState.IdentSecond,null, ControlState.City,
                         ControlState.Street, unitType, actveParam, publishedParam,
                         EditedHierarchyId, this.UniqueUnitHierarchy,
                         this.ConstraintAccountId > 0
                                ? this.ConstraintAccountId : (int?)null,
                                ConstraintApplications,
                         a_firstIndex, a_maxCount, a_sortedProperty, a_sortAscending, out a_allItemCount);
            }

            // A null table is returned as it is, without text conversion.
            DataTable l_dt = UnitServices.GetDataTableUnit( l_units );
            if( l_dt != null )
            {
                ChangeColumnsText( l_dt );
            }

            return l_dt;
        }

        /// <summary>
        /// The || chain stops at the first box that fails, so the message belongs to that box; the
        /// order checked is City, Street, Name, then both identifiers.
        /// </summary>
        private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string l_errmsg;
            // Cancel stops the search, and no SaveState runs for invalid criteria.
            e.Cancel = !m_City.Validate( out l_errmsg ) ||
                        !m_Street.Validate( out l_errmsg ) ||
                        !m_Name.Validate( out l_errmsg ) ||
                        !m_IdUnit.Validate( out l_errmsg ) ||
                        !m_IdUnit2.Validate( out l_errmsg );

            e.Message = l_errmsg;
        }

        /// <summary>
        /// Saving here, after validation, is what lets FindItems see the criteria the user just
        /// entered.
        /// </summary>
        private void m_searchPanel_ValidatedCriteria( object sender, EventArgs e )
        {
            SaveState();
        }

        /// <summary>
        /// Stores one callback on the event that queues the message as Success or Error according
        /// to editionSuccess; the message string is captured by the lambda.
        /// </summary>
        private void SetMessageEvent( bool editionSuccess, global::DomainModelEvents.DomainEvent actionMessage, string message )
        {
            if( !editionSuccess )
                actionMessage.SetCallback( () =>
                this.AddMessage( message, VALIDATOR_TYPE.Error )
            );
            else
                actionMessage.SetCallback( () =>
                this.AddMessage( message, VALIDATOR_TYPE.Success )
            );
        }
        #endregion

        #region Inner classes

        /// <summary>
        /// Builds the toolbar for selected rows into the owner's fields. The edit panel holds
        /// merge, delete with its confirmation, show and edit; the add panel holds only Add.
        /// SetControlsVisbility shows one panel or the other by mode.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public UnitSearch Owner;

            public void InstantiateIn( Control container )
            {
                #region Buttons

                // Each button's Click is wired to the owner's private handler, so the events reach
                // UnitSearch even though the template creates the buttons.
                Owner.m_Delete = new Button();
                Owner.m_Delete.ID = "m_Delete";
                Owner.m_Delete.Text = PolishResources.Delete;
                Owner.m_Delete.Visible = true;
                Owner.m_Delete.CssClass = "CSS_Button";
                Owner.m_Delete.Click += new EventHandler( Owner.m_Delete_Click );

                Owner.m_merge = new Button();
                Owner.m_merge.ID = "m_merge";
                Owner.m_merge.Text = PolishResources.MergeUnit;
                Owner.m_merge.Style.Add( "float", "left" );
                Owner.m_merge.Visible = true;
                Owner.m_merge.CssClass = "CSS_Button";
                Owner.m_merge.Click += new EventHandler( Owner.m_merge_Click );

                // The delete confirmation has no BoxWidth set, unlike the merge dialog (350);
                // BindData ties it to m_Delete.
                Owner.m_confirm = new DialogBoxControl { UsePostBack = true };
                Owner.m_confirm.UsePostBack = true;
                Owner.m_confirm.ID = "m_confirm";
                Owner.m_confirm.Visible = true;
                Owner.m_confirm.OKText = PolishResources.Yes;
                Owner.m_confirm.CancelText = PolishResources.Cancel;
                Owner.m_confirm.Title = PolishResources.Confirm;
                Owner.m_confirm.Text = PolishResources.DeleteUnitConfirm;
                Owner.m_confirm.Type = eDialogType.Confirm;
                Owner.m_confirm.BoxHeight = 120;
                Owner.m_confirm.Draggable = false;
                Owner.m_confirm.Resizable = false;

                // Merge, Delete, the confirmation, Show and Edit are added to the edit panel in
                // that order, which sets their rendered order.
                Owner.m_editUnitPanel = new Panel();
                Owner.m_editUnitPanel.Controls.Add( Owner.m_merge );
                Owner.m_editUnitPanel.Controls.Add( Owner.m_Delete );
                Owner.m_editUnitPanel.Controls.Add( Owner.m_confirm );
                Owner.m_Show = new Button();
                Owner.m_Show.ID = "m_Show";
                Owner.m_Show.Text = PolishResources.Show;
                Owner.m_Show.Visible = true;
                Owner.m_Show.CssClass = "CSS_Button";
                Owner.m_Show.Click += new EventHandler( Owner.m_Show_Click );
                Owner.m_editUnitPanel.Controls.Add( Owner.m_Show );

                Owner.m_Edit = new Button();
                Owner.m_Edit.ID = "m_Edit";
                Owner.m_Edit.Text = PolishResources.Edit;
                Owner.m_Edit.Visible = true;
                Owner.m_Edit.CssClass = "CSS_Button";
                Owner.m_Edit.Click += new EventHandler( Owner.m_Edit_Click );
                Owner.m_editUnitPanel.Controls.Add( Owner.m_Edit );

                container.Controls.Add( Owner.m_editUnitPanel );
                #endregion
                #region Add unit


                // Add button for add mode, placed in its own panel so it can be toggled apart from
                // the edit buttons.
                Owner.m_addUnit = new Button();
                Owner.m_addUnit.ID = "m_addUnit";
                Owner.m_addUnit.Text = PolishResources.Add;
                Owner.m_addUnit.Visible = true;
                Owner.m_addUnit.CssClass = "CSS_Button";

                Owner.m_addUnitPanel = new Panel();

                Owner.m_addUnitPanel.Controls.Add( Owner.m_addUnit );
                Owner.m_addUnit.Click += new EventHandler( Owner.m_addUnit_Click );

                container.Controls.Add( Owner.m_addUnitPanel );
                #endregion
            }
        }

        /// <summary>
        /// Builds the New button into the owner's m_New field; its visibility is decided later by
        /// SetControlsVisbility.
        /// </summary>
        private class GeneralToolbarTemplate : ITemplate
        {
            public UnitSearch Owner;

            public void InstantiateIn( Control container )
            {
                Owner.m_New = new Button();
                Owner.m_New.ID = "m_New";
                Owner.m_New.Text = PolishResources.NewUnit;
                Owner.m_New.Visible = true;
                Owner.m_New.CssClass = "CSS_ButtonWide";
                Owner.m_New.Click += new EventHandler( Owner.m_New_Click );

                container.Controls.Add( Owner.m_New );
            }
        }

        /// <summary>
        /// Builds the criteria form into the owner's fields as a table of label/input pairs at 15%,
        /// 35%, 15% and 35% width. The input limits are 99 characters for name, 24 for each
        /// identifier and 49 for street and city.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public UnitSearch Owner;

            public void InstantiateIn( Control container )
            {
                #region Table

                // The table ID stays fixed so the child inputs keep stable client ids across
                // postbacks.
                Table l_table = new Table();
                l_table.ID = "searchTable";
                l_table.Width = new Unit( 100, UnitType.Percentage );
                #endregion




                TableRow l_row = new TableRow();

                TableCell l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.UnitName + ": ";
                l_row.Cells.Add( l_cell );


                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                Owner.m_Name = new TextBoxControlExt();
                Owner.m_Name.ID = "m_Name";
                Owner.m_Name.Visible = true;
                Owner.m_Name.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_Name.CssClass = "CSS_TextBox";
                // The MaxLength values cap typed input in the browser; server-side checks are left
                // to Validate in m_searchPanel_ValidatingCriteria.
                Owner.m_Name.MaxLength = 99;
                l_cell.Controls.Add( Owner.m_Name );
                l_row.Cells.Add( l_cell );


                l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.Type + ": ";
                l_row.Cells.Add( l_cell );


                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                Owner.m_Type = new DropDownListControl();
                Owner.m_Type.ID = "m_Type";
                Owner.m_Type.Visible = true;
                Owner.m_Type.MaxOptionHeight = 150;
                Owner.m_Type.Width = new Unit( 98, UnitType.Percentage );
                l_cell.Controls.Add( Owner.m_Type );
                l_row.Cells.Add( l_cell );


                l_table.Rows.Add( l_row );

                // An empty row is added between the first and second rows of criteria.
                l_row = new TableRow();
                l_table.Rows.Add( l_row );
                l_row = new TableRow();


                l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.Identifier + ": ";
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";

                Owner.m_IdUnit = new TextBoxControlExt();
                Owner.m_IdUnit.ID = "m_IdUnit";
                Owner.m_IdUnit.Visible = true;
                Owner.m_IdUnit.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_IdUnit.CssClass = "CSS_TextBox";
                Owner.m_IdUnit.MaxLength = 24;
                l_cell.Controls.Add( Owner.m_IdUnit );
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.SecondIdentifier + ": ";
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";

                Owner.m_IdUnit2 = new TextBoxControlExt();
                Owner.m_IdUnit2.ID = "m_IdUnit2";
                Owner.m_IdUnit2.Visible = true;
                Owner.m_IdUnit2.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_IdUnit2.CssClass = "CSS_TextBox";
                Owner.m_IdUnit2.MaxLength = 24;
                l_cell.Controls.Add( Owner.m_IdUnit2 );
                l_row.Cells.Add( l_cell );

                l_table.Rows.Add( l_row );

                l_row = new TableRow();


                l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.Street + ": ";
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";

                Owner.m_Street = new TextBoxControlExt();
                Owner.m_Street.ID = "m_Street";
                Owner.m_Street.Visible = true;
                Owner.m_Street.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_Street.CssClass = "CSS_TextBox";
                Owner.m_Street.MaxLength = 49;
                l_cell.Controls.Add( Owner.m_Street );
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.City + ": ";
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";

                Owner.m_City = new TextBoxControlExt();
                Owner.m_City.ID = "m_City";
                Owner.m_City.Visible = true;
                Owner.m_City.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_City.CssClass = "CSS_TextBox";
                Owner.m_City.MaxLength = 49;

                l_cell.Controls.Add( Owner.m_City );
                l_row.Cells.Add( l_cell );
                l_table.Rows.Add( l_row );


                l_row = new TableRow();


                // The Published label and control cells are stored on Owner so that add mode can
                // hide them together.
                Owner.m_cell_PublishLabel = new TableCell();
                Owner.m_cell_PublishLabel.Width = new Unit( 15, UnitType.Percentage );
                Owner.m_cell_PublishLabel.CssClass = "CSS_Label";

                Owner.m_cell_PublishLabel.Text = PolishResources.Published + ": ";
                l_row.Cells.Add( Owner.m_cell_PublishLabel );


                Owner.m_cell_PublishControl = new TableCell();
                Owner.m_cell_PublishControl.Width = new Unit( 35, UnitType.Percentage );
                Owner.m_cell_PublishControl.CssClass = "CSS_Label";

                // OnChangeClient names the ChangeActiveOptions function that
                // RegisterChangeActiveScript emits; renaming one requires renaming the other.
                Owner.m_publish = new DropDownListControl();
                Owner.m_publish.ID = "m_publish";
                Owner.m_publish.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_publish.Visible = true;
                // The dropdown is wrapped in a ReadOnlyControl, and the cell holds the wrapper
                // rather than the dropdown itself.
                Owner.m_publish.OnChangeClient = "ChangeActiveOptions";
                Owner.m_readOnly = new Framework.Web.WebControls.ReadOnlyControl();
                Owner.m_readOnly.Controls.Add( Owner.m_publish );
                Owner.m_cell_PublishControl.Controls.Add( Owner.m_readOnly );
                l_row.Cells.Add( Owner.m_cell_PublishControl );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 15, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";
                l_cell.Text = PolishResources.Active + ": ";
                l_row.Cells.Add( l_cell );

                l_cell = new TableCell();
                l_cell.Width = new Unit( 35, UnitType.Percentage );
                l_cell.CssClass = "CSS_Label";

                Owner.m_Active = new DropDownListControl();
                Owner.m_Active.ID = "m_Active";
                Owner.m_Active.Width = new Unit( 98, UnitType.Percentage );
                Owner.m_Active.Visible = true;
                l_cell.Controls.Add( Owner.m_Active );
                l_row.Cells.Add( l_cell );

                l_table.Rows.Add( l_row );
                l_row = new TableRow();


                l_cell = new TableCell();
                l_cell.ColumnSpan = 4;
                l_cell.HorizontalAlign = HorizontalAlign.Right;



                l_table.Rows.Add( l_row );


                l_row = new TableRow();

                container.Controls.Add( l_table );
            }
        }
        #endregion
    }
}
