/*
 * Wizard step that embeds a HierarchyUnit control for linking the edited profile to hierarchy
 * units, with Return and Next buttons beneath it. On the first request the account id, editable
 * flag and profile id come from navigation parameters and are kept in view state. Both buttons
 * hand these values on unchanged. The profile id reaches the child as EditedProfileID at build
 * time and again through FillControlState. FillControlState runs on the first request from
 * InitControl and after view state is restored on postbacks. The child's own navigation buttons
 * are hidden, so this control's buttons drive the wizard.
 */
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.ProfileToHierarchy;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    /// <summary>
    /// Control used to profiles to hierarchy units associations
    /// </summary>
    public class UnitToProfile : NavigableMessageControl
    {

        #region instance variables

        /// <summary>
        /// Hierarchy editor for the profile; it receives the navigation arguments in InitControl
        /// and its profile id from this control.
        /// </summary>
        private readonly HierarchyUnit m_UnitProfile;        
        private readonly Button m_returnButton;
        private readonly Button m_NextButton;


        #endregion

        /// <summary>
        /// Stored in view state; it reads -1 until InitControl sets it.
        /// </summary>
        public int AccountId {
            get
            {
                if (ViewState["AccountId"] != null)
                    return (int)ViewState["AccountId"];
                return -1;
            }
            set
            {
                ViewState["AccountId"] = value;
            }
        }

        /// <summary>
        /// Reads false while unset, though InitControl stores true when the parameter is missing.
        /// </summary>
        public bool Editable
        {
            get
            {
                return (ViewState["Editable"] != null && (bool)ViewState["Editable"]);
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }

        /// <summary>
        /// It is -1 when unset and is passed to the child as EditedProfileID.
        /// </summary>
        public int ProfileId
        {
            get
            {
                if (ViewState["ProfileId"] != null)
                    return (int)ViewState["ProfileId"];
                return -1;
            }
            set
            {
                ViewState["ProfileId"] = value;
            }
        }

        public int ApplicationId
        {
            get
            {
                if (ViewState["ApplicationId"] != null)
                    return (int)ViewState["ApplicationId"];
                return -1;
            }
            set
            {
                ViewState["ApplicationId"] = value;
            }
        }

      
        /// <summary>
        /// Konstruktor
        /// </summary>
        public UnitToProfile()
        {            
            m_UnitProfile = new HierarchyUnit();
            
            m_returnButton = new Button();
            m_NextButton = new Button();

        }


        /// <summary>
        /// Klonstruowanie obiektów potomnych.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table CONTENT_TABLE = new Table();
            CONTENT_TABLE.Width = new Unit(100, UnitType.Percentage);
            CONTENT_TABLE.Style[System.Web.UI.HtmlTextWriterStyle.TextAlign] = "left";

            CONTENT_TABLE.Width = new Unit(100, UnitType.Percentage);
            CONTENT_TABLE.CellSpacing = 2;
            CONTENT_TABLE.CellPadding = 2;

            TableRow HEADER_ROW = new TableRow();

            TableCell PROFILE_INFO_CELL = new TableCell();
            PROFILE_INFO_CELL.Width = new Unit(100, UnitType.Percentage);

            // Hides the child's navigation buttons so that only the Return and Next buttons below
            // move between steps.
            this.m_UnitProfile.HiddenNavigationButton = true;
            this.m_UnitProfile.EditedProfileID = this.ProfileId;

            PROFILE_INFO_CELL.Controls.Add(m_UnitProfile);          

            HEADER_ROW.Cells.Add(PROFILE_INFO_CELL);
            CONTENT_TABLE.Rows.Add(HEADER_ROW);

            //Przyciski
            HEADER_ROW = new TableRow();

            PROFILE_INFO_CELL = new TableCell();
            PROFILE_INFO_CELL.Width = new Unit(100, UnitType.Percentage);
            PROFILE_INFO_CELL.ColumnSpan = 4;
            PROFILE_INFO_CELL.HorizontalAlign = HorizontalAlign.Right;

            this.m_returnButton.ID = "m_returnButton";
            this.m_returnButton.Text = PolishResources.Return;
            PROFILE_INFO_CELL.Controls.Add(m_returnButton);

            this.m_NextButton.ID = "m_NextButton";
            this.m_NextButton.Text = PolishResources.Next;
            PROFILE_INFO_CELL.Controls.Add(m_NextButton);

            HEADER_ROW.Cells.Add(PROFILE_INFO_CELL);
            CONTENT_TABLE.Rows.Add(HEADER_ROW);

            Controls.Add(CONTENT_TABLE);
        }

        /// <summary>
        /// default control initialization
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //Kontrolki
            this.m_NextButton.Click += new System.EventHandler(this.NextButtonClick);
            // Attached in OnInit so postback clicks are dispatched to these handlers.
            this.m_returnButton.Click += new System.EventHandler(this.ReturnButtonClick);

        }

        /// <summary>
        /// Obs³uga zdarzenia odczytania stranu
        /// </summary>      
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);

            // On postbacks InitControl stops early, so this is where the restored ProfileId
            // reaches the child.
            FillControlState();
        }


        /// <summary>
        /// Obs³uga zdarzenia klikniêcia przyciski
        /// </summary>        
        private void NextButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation nav = new QueryArgNavigation();
            nav.Params.Add("Id", this.AccountId.ToString());
            nav.Params.Add("Editable", this.Editable.ToString());
            nav.Params.Add("ProfileId", this.ProfileId.ToString());      
            
            // Unlike RoleToProfile, no navigation key is set here, so Next always goes to the
            // default next step.
            MoveNext(nav);
        }

        /// <summary>
        /// Obs³uga zdarzenia klikniêcia przyciski
        /// </summary>       
        private void ReturnButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation nav = new QueryArgNavigation();
            nav.Params.Add("Id", this.AccountId.ToString());
            nav.Params.Add("Editable", this.Editable.ToString());
            nav.Params.Add("ProfileId", this.ProfileId.ToString());

            MovePrev(nav);
        }

        /// <summary>
        /// Inicjalizacja kontrolki z poziomu widoku
        /// </summary>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            // Postbacks keep the view-state values; the parameters are read only on the first
            // request.
            if (this.Page.IsPostBack)
                return;

            // A missing parameter leaves editable true and the ids at -1; unparsable text gives
            // false or 0, as TryParse does.
            bool edit = true;
            int id = -1;
            int profileId = -1;
            if (a_NavigationArg != null && a_NavigationArg.Params.Count > 0)
            {
                if (a_NavigationArg.Params.ContainsKey("Editable"))
                    bool.TryParse(a_NavigationArg.Params["Editable"], out edit);

                if (a_NavigationArg.Params.ContainsKey("Id"))
                    int.TryParse(a_NavigationArg.Params["Id"], out id);

                if (a_NavigationArg.Params.ContainsKey("ProfileId"))
                    int.TryParse(a_NavigationArg.Params["ProfileId"], out profileId);
            }

            this.AccountId = id;
            this.Editable = edit;
            this.ProfileId = profileId;

            if (m_UnitProfile != null)
            {
                // The child parses the same navigation arguments itself; FillControlState then
                // sets its profile id and hides its buttons.
                m_UnitProfile.InitControl(a_NavigationArg);
                FillControlState();
            }
        }

        /// <summary>
        /// Uzupe³nianie obiektów potomnych danymi
        /// </summary>
        private void FillControlState()
        {
            // Applied here as well as in CreateChildControls so the child matches view state
            // whichever of the two runs later.
            m_UnitProfile.EditedProfileID = this.ProfileId;            
            m_UnitProfile.HiddenNavigationButton = true;

        }
        
    }
}
