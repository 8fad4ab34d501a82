/*
 * Wizard step that shows a profile's role assignments in a table with Return and Next buttons
 * beneath. On the first request, InitControl reads the account id, editable flag and profile id
 * from navigation parameters and keeps them in view state. FillControlState pushes these values
 * into the embedded ProfileRoles control, both from InitControl and after view state is restored
 * on postbacks. It also looks up the profile so the child gets the profile's application id. Both
 * buttons pass the same three values on, and Next sets the navigation key to FinishWizard when the
 * profile's application has no unit hierarchy.
 */
using Role.ServiceLayer.Interfaces;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Profile;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    /// <summary>
    /// Control used to profile roles associations
    /// </summary>
    public class RoleToProfile : NavigableMessageControl
    {

        #region instance variables

        /// <summary>
        /// Child control that lists and edits the profile's roles; it receives its ids both in
        /// CreateChildControls and in FillControlState.
        /// </summary>
        private readonly ProfileRoles m_ProfileRoles;
        private readonly Button m_returnButton;
        private readonly Button m_NextButton;


        #endregion

        /// <summary>
        /// Account being edited, kept in view state so it survives postbacks; it reads as -1 until
        /// InitControl stores a value.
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
        /// Reads false while nothing is stored, whereas InitControl stores true when no Editable
        /// parameter arrives.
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
        /// Profile whose roles are shown; it is -1 when unset, and any value of 0 or below skips
        /// the profile lookups in FillControlState and SkipUnitHierarchyStep.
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

        /// <summary>
        /// Application of the profile, filled in by FillControlState from the profile lookup; it
        /// stays -1 when the profile or its application is not found.
        /// </summary>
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
        /// Podaje  serwis operujący na profilach
        /// </summary>
        public static IProfileServices ProfService
        {
            get
            {
                // The service is resolved through ObjectBuilder on every access rather than held
                // in a field.
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IProfileServices>());
            }
        }

        /// <summary>
        /// Podaje  serwis operujący na profilach powiązanych z hierarchią
        /// </summary>
        private static global::ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices Profile2UnirService
        {
            get
            {
                // Profile service of the hierarchy layer, a different interface from ProfService;
                // in this class it is read only by SkipUnitHierarchyStep to find the profile's
                // unit hierarchy.
                return (RentaRel.Framework.ObjectBuilder.GetInstance<global::ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices>());
            }
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public RoleToProfile()
        {
            m_ProfileRoles = new ProfileRoles();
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

            // Copies the view-state values into the child at build time; FillControlState copies
            // them again later, so the child matches whichever of the two runs last.
            this.m_ProfileRoles.AccountId = this.AccountId;
            this.m_ProfileRoles.Editable = this.Editable;
            this.m_ProfileRoles.ProfileId = this.ProfileId;
            PROFILE_INFO_CELL.Controls.Add(m_ProfileRoles);

            HEADER_ROW.Cells.Add(PROFILE_INFO_CELL);
            CONTENT_TABLE.Rows.Add(HEADER_ROW);

            //Przyciski
            HEADER_ROW = new TableRow();

            PROFILE_INFO_CELL = new TableCell();
            PROFILE_INFO_CELL.Width = new Unit(100, UnitType.Percentage);
            PROFILE_INFO_CELL.ColumnSpan = 4;
            PROFILE_INFO_CELL.HorizontalAlign = HorizontalAlign.Right;

            // Fixed IDs keep the buttons' names stable across requests, so their postback Click
            // events are routed back to these instances.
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
            // Handlers are attached in OnInit, ahead of the postback event phase, so clicks on
            // either button reach NextButtonClick or ReturnButtonClick.
            this.m_returnButton.Click += new System.EventHandler(this.ReturnButtonClick);

        }

        /// <summary>
        /// Obs³uga zdarzenia odczytania stranu
        /// </summary>      
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);

            // On postbacks InitControl returns early, so this call is what pushes the restored ids
            // into the child and refreshes its application id.
            FillControlState();
        }


        /// <summary>
        /// Obs³uga zdarzenia klikniêcia przyciski
        /// </summary>        
        private void NextButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation nav = new QueryArgNavigation();
            // The values travel as strings and are read back with TryParse by the next step's
            // InitControl.
            nav.Params.Add("Id", this.AccountId.ToString());
            nav.Params.Add("Editable", this.Editable.ToString());
            nav.Params.Add("ProfileId", this.ProfileId.ToString());            
            
            //Skip the unit hierarchy step when this application doesn't contain a hierarchy
            if (SkipUnitHierarchyStep())
            {
                // Example: with ProfileId -1, or with a profile whose application has no hierarchy
                // Id above 0, this key is set; otherwise Key is left as created and MoveNext
                // chooses the step.
                nav.Key = "FinishWizard";
            }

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

            // Sends the same three values back so the previous step can restore its state from
            // them.
            MovePrev(nav);
        }

        /// <summary>
        /// Inicjalizacja kontrolki z poziomu widoku
        /// </summary>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            // On postbacks the ids already live in view state, so the parameters are not read
            // again and cannot overwrite them.
            if (this.Page.IsPostBack)
                return;

            // A missing parameter leaves editable true and the ids at -1. TryParse writes its
            // default on bad text, so "abc" for Id gives 0 and an unparsable Editable gives false.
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

            if (m_ProfileRoles != null)
                FillControlState();
        }

        /// <summary>
        /// Uzupe³nianie obiektów potomnych danymi
        /// </summary>
        private void FillControlState()
        {
            m_ProfileRoles.AccountId = this.AccountId;
            m_ProfileRoles.Editable = this.Editable;
            m_ProfileRoles.ProfileId = this.ProfileId;

            // Example: ProfileId 5 whose application has Id 3 sets both the child's AppId and
            // ApplicationId to 3; ProfileId -1 or 0 leaves both as they were.
            if (ProfileId > 0)
            {
                global::Role.ServiceLayer.ProfileDT profile = ProfService.GetById(ProfileId);
                if (profile != null && profile.Application != null)
                {
                    m_ProfileRoles.AppId = profile.Application.Id;
                    ApplicationId = profile.Application.Id;
                }
            }
        }

        
        //Method returns true if the current application does not contain a hierarchy
        private bool SkipUnitHierarchyStep()
        {
            // Starts as true, so a missing profile, application or hierarchy all lead to skipping
            // the hierarchy step.
            bool result = true;

            if (ProfileId > 0)
            {
                global::ProfileToHierarchy.ServiceLayer.DataTransfer.ProfileDT profile = Profile2UnirService.GetProfileById(ProfileId);

                // Id is nullable, so both the null check and the positive check are needed; a
                // hierarchy with Id 0 counts as none.
                if (profile != null && profile.Application != null && profile.Application.UnitHierarchy != null &&
                    profile.Application.UnitHierarchy.Id != null &&
                    profile.Application.UnitHierarchy.Id > 0)
                {
                    result = false;
                }
            }

            return result;
        }

    }
}
