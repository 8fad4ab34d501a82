/*
 * A web control for viewing and editing which person hierarchy and which unit hierarchy an
 * application uses. InitControl runs on the first request. It reads the application ID from the
 * navigation arguments, loads the application and decides the two hierarchy IDs, which are kept in
 * session. OnInit hands those session IDs to the two embedded hierarchy views on every request.
 * The Change buttons navigate to hierarchy search pages. Save writes both IDs through the
 * application service. When the stored unit hierarchy afterwards differs from the edited one, it
 * also deletes the application's profile bindings.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Framework.Web.Core.Navigation;

using HierarchyToApplicationIntegration.ServiceLayer;
using HierarchyToApplicationIntegration.ServiceLayer.DataTransfer;
using HierarchyToApplicationIntegration.ServiceLayer.Interfaces;

using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Resources;
using RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration.Hierarchy;

namespace RentaRel.Identity.Provider.WebControls.HierarchyToApplicationIntegration
{
    public class HierarchyToApplicationEdit : ClaimsConfiguration.ClaimDrivenControl
    {
        #region Events

        /// <summary>
        /// Posts the localized error message. It is registered as a domain-event callback only for
        /// the duration of m_save_Click.
        /// </summary>
        private Action Error;

        /// <summary>
        /// Posts the localized save-completed message. Like Error, it is registered only while
        /// m_save_Click runs.
        /// </summary>
        private Action Success;

        #endregion Events

        #region Controls

        private Button m_back;

        private Button m_changePersonHierarchy;

        private Button m_changeUnitHierarchy;

        private Label m_name;

        private HierarchyPersonView m_personalHierarchyView;

        private Button m_save;

        private HierarchyUnitView m_unitHierarchyView;

        #endregion Controls

        #region Services

        /// <summary>
        /// Resolved from ObjectBuilder on every access, so no instance is held by the control.
        /// </summary>
        private static IApplicationServices AppService
        {
            get { return ObjectBuilder.GetInstance<IApplicationServices>(); }
        }

        private static IProfileServices ProfileService
        {
            get { return ObjectBuilder.GetInstance<IProfileServices>(); }
        }

        #endregion Services

        #region Style

        /// <summary>
        /// Copied onto the buttons inside CreateChildControls, so it must be set before the child
        /// controls are built to have any effect.
        /// </summary>
        public string ButtonStyle { get; set; }

        public string CheckBoxStyle { get; set; }

        public string LabelStyle { get; set; }

        public string TextBoxStyle { get; set; }

        #endregion Style

        #region Properties

        /// <summary>
        /// Gets or sets the edited application.
        /// </summary>
        /// <value>The edited application.</value>
        public ApplicationDT EditedApplication { get; set; }

        /// <summary>
        /// Gets or sets the edited application id.
        /// </summary>
        /// <value>The edited application id.</value>
        public Int32 EditedApplicationID
        {
            // Stored in ViewState, so it survives postbacks. It returns -1 when nothing is stored,
            // and 0 when the stored value does not parse.
            get
            {
                if (ViewState["APPLICATION_ID"] != null)
                {
                    Int32 nTemp = -1;
                    Int32.TryParse(ViewState["APPLICATION_ID"].ToString(), out nTemp);
                    return nTemp;
                }
                else
                {
                    return -1;
                }
            }
            set
            {
                ViewState["APPLICATION_ID"] = value;
            }
        }

        ///// <summary>
        ///// Gets or sets the edited hierarchy person id.
        ///// </summary>
        ///// <value>The edited hierarchy person id.</value>
        public static Int32? EditedPersonHierarchyID
        {
            // Backed by session rather than ViewState, and static, so every instance in the same
            // session sees the same value. This lets the value outlive navigation to the search
            // pages and back. It returns null when the value is absent or does not parse.
            get
            {
                Int32 nTemp = -1;
                if (HttpContext.Current.Session["PERSON_HIERARCHY_ID"] != null
                    && Int32.TryParse(HttpContext.Current.Session["PERSON_HIERARCHY_ID"].ToString(), out nTemp))
                {
                    return nTemp;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                HttpContext.Current.Session["PERSON_HIERARCHY_ID"] = value;
            }
        }

        ///// <summary>
        ///// Gets or sets the edited hierarchy unit id.
        ///// </summary>
        ///// <value>The edited hierarchy unit id.</value>
        public static Int32? EditedUnitHierarchyID
        {
            // Session-backed and static in the same way as EditedPersonHierarchyID. It is null
            // when nothing parseable is stored.
            get
            {
                Int32 nTemp = -1;
                if (HttpContext.Current.Session["UNIT_HIERARCHY_ID"] != null
                    && Int32.TryParse(HttpContext.Current.Session["UNIT_HIERARCHY_ID"].ToString(), out nTemp))
                {
                    return nTemp;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                HttpContext.Current.Session["UNIT_HIERARCHY_ID"] = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
        public Boolean IsEnabled
        {
            // Defaults to false when nothing is in ViewState. InitControl sets it to true only
            // when the "Show" argument is absent. NavigationControl adds "Show" for users limited
            // to a single application, so those users get a view without Save or Change buttons.
            get
            {
                if (ViewState["IS_ENABLED"] != null)
                {
                    Boolean nTemp = false;
                    Boolean.TryParse(ViewState["IS_ENABLED"].ToString(), out nTemp);
                    return nTemp;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                ViewState["IS_ENABLED"] = value;
            }
        }

        #endregion Properties        

        #region Constructor

        public HierarchyToApplicationEdit()
        {
            m_name = new Label();
            m_save = new Button();
            m_back = new Button();
            m_changeUnitHierarchy = new Button();
            m_changePersonHierarchy = new Button();
            m_personalHierarchyView = new HierarchyPersonView();
            m_unitHierarchyView = new HierarchyUnitView();

            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";

            // Both callbacks go through AddMessage, so the result of a save appears as a page
            // message rather than as a thrown exception.
            Error = delegate
            {
                AddMessage(PolishResources.ErrorOccured, VALIDATOR_TYPE.Error);
            };
            Success = delegate
            {
                AddMessage(PolishResources.SaveCompleted, VALIDATOR_TYPE.Ok);
            };
        }

        #endregion Constructor

        #region Override

        /// <summary>
        /// Creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Builds a single table of full-width rows. The rows are the application-name info
            // box, the person hierarchy title, view and Change button, the same three for the unit
            // hierarchy, and finally Back and Save together in one right-aligned cell.
            base.CreateChildControls();
            Table T = new Table();
            T.Width = new Unit(100, UnitType.Percentage);
            T.Style[HtmlTextWriterStyle.TextAlign] = "left";
            T.Width = new Unit(100, UnitType.Percentage);
            T.CellSpacing = 0;
            T.CellPadding = 4;
            TableRow TR = new TableRow();
            TableCell TC = new TableCell();
            TC.ColumnSpan = 2;

            Table TInfo = new Table();
            TInfo.Style[HtmlTextWriterStyle.TextAlign] = "center";
            TInfo.CssClass = "CSS_InfoTableSlim";
            TableRow TRInfoName = new TableRow();

            // Section. Application Name
            TableCell TCInfoName = new TableCell();
            TCInfoName.Text = PolishResources.ApplicationName + ":";
            TCInfoName.CssClass = "CSS_LabelInfo";
            TCInfoName.Style[HtmlTextWriterStyle.TextAlign] = "left";
            TRInfoName.Cells.Add(TCInfoName);

            TCInfoName = new TableCell();
            TCInfoName.CssClass = "CSS_TextInfo";
            TCInfoName.Style[HtmlTextWriterStyle.TextAlign] = "left";
            TCInfoName.Controls.Add(this.m_name);
            TRInfoName.Cells.Add(TCInfoName);

            // This placeholder is shown until FillControls puts in the loaded application's name.
            // On a postback CreateChildControls runs again and FillControls does not, so the value
            // shown then depends on the label's view state.
            m_name.Text = PolishResources.None;

            TInfo.Rows.Add(TRInfoName);

            TC.Controls.Add(TInfo);

            #region True Hierarchy

            // Person Hierarchy Title
            TR.Cells.Add(TC);
            T.Rows.Add(TR);
            Label label = new Label();
            TR = new TableRow();
            TC = new TableCell();
            TC.ColumnSpan = 2;
            TC.Width = new Unit(30, UnitType.Percentage);

            label = new Label();
            label.CssClass = "CSS_LabelTitle";
            label.Text = PolishResources.PersonHierarchy;
            TC.Controls.Add(label);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);

            // Person Hierarchy
            TR = new TableRow();
            TC = new TableCell();
            TC.Width = new Unit(70, UnitType.Percentage);
            TC.ColumnSpan = 2;

            // A fixed ID keeps the embedded view's client and view-state IDs stable across
            // requests.
            this.m_personalHierarchyView.ID = "m_personalHierarchyView";
            TC.Controls.Add(this.m_personalHierarchyView);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);

            // Change Person Hierarchy Button
            TR = new TableRow();
            TC = new TableCell();
            TC.ColumnSpan = 2;
            TC.Width = new Unit(70, UnitType.Percentage);
            TC.Style[HtmlTextWriterStyle.TextAlign] = "right";

            this.m_changePersonHierarchy.Text = PolishResources.Change;
            this.m_changePersonHierarchy.ID = "m_changePersonHierarchy";
            this.m_changePersonHierarchy.Click += new EventHandler(this.m_changePersonHierarchy_Click);

            this.m_changePersonHierarchy.CssClass = this.ButtonStyle;
            TC.Controls.Add(this.m_changePersonHierarchy);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);
            #endregion True Hierarchy

            #region Unit Hierarchy

            // Unit Hierarchy Title
            TR = new TableRow();
            TC = new TableCell();
            TC.ColumnSpan = 2;

            label = new Label();
            label.CssClass = "CSS_LabelTitle";
            label.Text = PolishResources.UnitHierarchy;
            TC.Controls.Add(label);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);

            // Unit Hierarchy
            TR = new TableRow();
            TC = new TableCell();
            TC.ColumnSpan = 2;
            TC.Width = new Unit(70, UnitType.Percentage);
            this.m_unitHierarchyView.ID = "m_unitHierarchyView";

            TC.Controls.Add(this.m_unitHierarchyView);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);

            // Change Unit Hierarchy Button
            TR = new TableRow();
            TC = new TableCell();
            TC.Width = new Unit(70, UnitType.Percentage);
            TC.ColumnSpan = 2;
            TC.Style[HtmlTextWriterStyle.TextAlign] = "right";
            this.m_changeUnitHierarchy.ID = "m_changeUnitHierarchy";
            this.m_changeUnitHierarchy.Text = PolishResources.Change;
            this.m_changeUnitHierarchy.Click += new EventHandler(this.m_changeUnitHierarchy_Click);
            this.m_changeUnitHierarchy.CssClass = this.ButtonStyle;
            TC.Controls.Add(this.m_changeUnitHierarchy);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);
            #endregion Unit Hierarchy

            // Save and back buttons
            TR = new TableRow();
            TC = new TableCell();
            TC.Width = new Unit(100, UnitType.Percentage);
            TC.ColumnSpan = 2;
            TC.Style[HtmlTextWriterStyle.TextAlign] = "right";

            m_back.Text = PolishResources.Back;
            m_back.Click += new EventHandler(this.m_back_Click);
            m_back.CssClass = this.ButtonStyle;
            TC.Controls.Add(this.m_back);

            this.m_save.Text = PolishResources.Save;
            this.m_save.Click += new EventHandler(this.m_save_Click);
            this.m_save.CssClass = this.ButtonStyle;
            TC.Controls.Add(this.m_save);

            TR.Cells.Add(TC);
            T.Rows.Add(TR);

            // Appending at Controls.Count places the table after any children that
            // base.CreateChildControls added.
            this.Controls.AddAt(this.Controls.Count, T);
        }

        /// <summary>
        /// Inits the control.
        /// </summary>
        /// <param name="a_NavigationArg">The arg nav.</param>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            // Everything below runs only on the first request. Postbacks rely on ViewState
            // (application ID, IsEnabled) and on session (hierarchy IDs).
            base.InitControl(a_NavigationArg);

            if (!(Page.IsPostBack))
            {
                if (!a_NavigationArg.Params.ContainsKey("Show"))
                {
                    IsEnabled = true;
                }
                if (a_NavigationArg.Params.ContainsKey("ApplicationID"))
                {
                    Int32 nTemp = -1;
                    // A non-numeric ApplicationID parses to 0. UploadEditedApplication then skips
                    // loading, because it only loads IDs above 0.
                    Int32.TryParse(a_NavigationArg.Params["ApplicationID"], out nTemp);
                    EditedApplicationID = nTemp;
                }

                // The application must be loaded before the Get*HierarchyID calls, because they
                // take their default IDs from its PersonHierarchy and UnitHierarchy.
                UploadEditedApplication();

                // Get*HierarchyID compares any incoming ID with the session value before it is
                // overwritten here. This is how the "hierarchy changed" message is shown when
                // returning from a search page with a different ID.
                EditedPersonHierarchyID = GetPersonHierarchyID(a_NavigationArg);
                EditedUnitHierarchyID = GetUnitHierarchyID(a_NavigationArg);

                // A null ID is passed as -1. The Init*HierarchyView methods ignore any value not
                // above 0, so the view is left uninitialized.
                InitPersonalHierarchyView(EditedPersonHierarchyID.HasValue ? EditedPersonHierarchyID.Value : -1);
                InitUnitHierarchyView(EditedUnitHierarchyID.HasValue ? EditedUnitHierarchyID.Value : -1);

                FillControls();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            // Runs on every request, including postbacks where InitControl does nothing. This way
            // the embedded views are given their hierarchy ID from session each time.
            base.OnInit(e);
            InitPersonalHierarchyView(EditedPersonHierarchyID.HasValue ? EditedPersonHierarchyID.Value : -1);
            InitUnitHierarchyView(EditedUnitHierarchyID.HasValue ? EditedUnitHierarchyID.Value : -1);
        }

        private void InitPersonalHierarchyView(Int32 a_hierarchyID)
        {
            // Only positive IDs are forwarded. The view receives the ID under the "HierarchyId"
            // key in a fresh navigation argument, built the same way it would arrive from the
            // navigator.
            if (a_hierarchyID > 0)
            {
                var hierarchyParam = new QueryArgNavigation();
                hierarchyParam.Params.Add("HierarchyId", a_hierarchyID.ToString());
                m_personalHierarchyView.InitControl(hierarchyParam);
            }
        }

        private void InitUnitHierarchyView(Int32 a_hierarchyID)
        {
            if (a_hierarchyID > 0)
            {
                var hierarchyParam = new QueryArgNavigation();
                hierarchyParam.Params.Add("HierarchyId", a_hierarchyID.ToString());
                m_unitHierarchyView.InitControl(hierarchyParam);
            }
        }

        /// <summary>
        /// Raises <see cref="E:System.Web.UI.WebControls.WebControl.PreRender"/>.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            SetButtonVisibility();
            // Hands m_back's Visible property to the claim-driven modifier with an
            // application-restriction expression, so claims decide whether Back is shown.
            ClaimDrivenModifier.AddControlToModify(m_back.ClientID, "Visible", new ClaimsDrivenModifierExpression("VIP_APP_LCL_EDT", ExpressionType.ClaimAppRestriction));
        }

        #endregion Override

        #region Private Methods

        private void FillControls()
        {
            if (EditedApplication != null)
            {
                // The name is HTML-encoded before going into the label's Text, which is rendered
                // as markup.
                m_name.Text = TextHtmlEncoder.HtmlEncodeForLabel(EditedApplication.Name);
            }
        }

        /// <summary>
        /// Gets the person sorting hierarchy ID.
        /// </summary>
        /// <param name="a_NavigationArg">The arg nav.</param>
        /// <returns></returns>
        private Int32? GetPersonHierarchyID(QueryArgNavigation a_NavigationArg)
        {
            // The result starts from the loaded application's stored person hierarchy and may be
            // replaced by a "HierarchyPersonId" navigation argument. For example, stored 5 and
            // argument "8" give 8, plus a changed message if the session held 5. An unparseable
            // argument gives 0, and the method returns null.
            Int32 nHierarchyID = -1;
            if (EditedApplication != null && EditedApplication.PersonHierarchy != null)
            {
                nHierarchyID = EditedApplication.PersonHierarchy.Id;
            }
            if (a_NavigationArg.Params != null && a_NavigationArg.Params.ContainsKey("HierarchyPersonId"))
            {
                Int32.TryParse(a_NavigationArg.Params["HierarchyPersonId"], out nHierarchyID);
                // The comparison uses the session value from the previous request, not the value
                // about to be stored.
                if (EditedPersonHierarchyID != nHierarchyID)
                {
                    AddMessage(PolishResources.PersonHierarchyChanged, VALIDATOR_TYPE.Ok);
                }
            }
            if (nHierarchyID > 0)
            {
                return nHierarchyID;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unit sorting hierarchy ID.
        /// </summary>
        /// <param name="a_NavigationArg">The arg nav.</param>
        /// <returns></returns>
        private Int32? GetUnitHierarchyID(QueryArgNavigation a_NavigationArg)
        {
            // Mirrors GetPersonHierarchyID, using the application's UnitHierarchy and the
            // "HierarchyUnitId" argument. Any result not above 0 becomes null.
            Int32 nHierarchyID = -1;
            if (EditedApplication != null && EditedApplication.UnitHierarchy != null)
            {
                nHierarchyID = EditedApplication.UnitHierarchy.Id;
            }
            if (a_NavigationArg.Params != null && a_NavigationArg.Params.ContainsKey("HierarchyUnitId"))
            {
                Int32.TryParse(a_NavigationArg.Params["HierarchyUnitId"], out nHierarchyID);
                if (EditedUnitHierarchyID != nHierarchyID)
                {
                    AddMessage(PolishResources.UnitHierarchyChanged, VALIDATOR_TYPE.Ok);
                }
            }
            if (nHierarchyID > 0)
            {
                return nHierarchyID;
            }
            else
            {
                return null;
            }
        }

        #endregion Private Methods

        #region EventHandlers

        #region Events Button

        /// <summary>
        /// Handles the Click event of the m_back control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_back_Click(object sender, EventArgs e)
        {
            // The navigator's MovePrev handler in NavigationControl returns the argument's Key, so
            // this goes back to the page registered under "ApplicationSearch".
            var napp = new QueryArgNavigation();
            napp.Key = "ApplicationSearch";

            MovePrev(napp);
        }

        /// <summary>
        /// Handles the Click event of the m_changePersonHierarchy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_changePersonHierarchy_Click(object sender, EventArgs e)
        {
            // The application is reloaded first because EditedApplication is null on a postback
            // and its Id is read below.
            UploadEditedApplication();

            var napp = new QueryArgNavigation();
            napp.Key = "HierarchyPersonSearch";
            napp.Params.Add("AppId", EditedApplication.Id.ToString());
            // The current session hierarchy ID is sent along so the search page knows which
            // hierarchy is currently assigned.
            napp.Params.Add("EditedHierarchyId", EditedPersonHierarchyID.ToString());
            MoveNext(napp);
        }

        /// <summary>
        /// Handles the Click event of the m_changeUnitHierarchy control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_changeUnitHierarchy_Click(object sender, EventArgs e)
        {
            UploadEditedApplication();

            var napp = new QueryArgNavigation();
            napp.Key = "HierarchyUnitSearch";
            napp.Params.Add("AppId", EditedApplication.Id.ToString());
            napp.Params.Add("EditedHierarchyId", EditedUnitHierarchyID.ToString());
            MoveNext(napp);
        }

        /// <summary>
        /// Handles the Click event of the m_save control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void m_save_Click(object sender, EventArgs e)
        {
            // Both callback registrations last only for this using block and are disposed when the
            // save finishes. Success and Error messages therefore come only from domain events
            // raised during this call.
            using (global::HierarchyToApplicationIntegration.DomainModel.Events.DomainEvents.ActionSuccess.Register(Success))
            using (global::HierarchyToApplicationIntegration.DomainModel.Events.DomainEvents.Error.Register(Error))
            {
                // Saving needs at least one hierarchy. When both session IDs are null, nothing is
                // written and a warning is shown instead.
                if (EditedPersonHierarchyID != null || EditedUnitHierarchyID != null)
                {
                    AppService.SetHierarchy(EditedApplicationID, EditedPersonHierarchyID, EditedUnitHierarchyID);

                    // The application is read back after SetHierarchy. If its stored unit
                    // hierarchy is non-null and its ID differs from the edited unit ID, the
                    // application's profile bindings are deleted.
                    HierarchyDT unit = AppService.GetById(EditedApplicationID).UnitHierarchy;
                    if (unit != null && unit.Id != EditedUnitHierarchyID)
                    {
                        ProfileService.DeleteProfileBindings(EditedApplicationID);
                    }

                }
                else
                {
                    AddMessage(PolishResources.SaveAborted, VALIDATOR_TYPE.Warning);
                }
            }
        }

        #endregion Events Button

        #region Visibility

        private void SetButtonVisibility()
        {
            // Button visibility is set from IsEnabled only on the first request. On postbacks the
            // buttons keep the visibility they already had.
            if (!Page.IsPostBack)
            {
                m_save.Visible = IsEnabled;
                m_changePersonHierarchy.Visible = IsEnabled;
                m_changeUnitHierarchy.Visible = IsEnabled;
            }
            // This is reset on every request so the embedded views never show their own Back
            // buttons inside this page.
            m_personalHierarchyView.BackVisible = false;
            m_unitHierarchyView.BackVisible = false;
        }

        #endregion Visibility

        /// <summary>
        /// Loads the application only for IDs above 0. With -1 (no ID) or 0 (unparseable),
        /// EditedApplication stays as it was.
        /// </summary>
        private void UploadEditedApplication()
        {
            if (EditedApplicationID > 0)
            {
                EditedApplication = AppService.GetById(EditedApplicationID);
            }
        }

        #endregion EventHandlers

    }
}
