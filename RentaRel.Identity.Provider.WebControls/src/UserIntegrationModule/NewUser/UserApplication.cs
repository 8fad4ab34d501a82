/*
 * Wizard step that shows the account's applications through an embedded AccountApplications
 * control, with Return and Next buttons beneath. On the first request the account id, editable
 * flag and profile id come from navigation parameters and are kept in view state. Next first
 * checks that the account has at least one application. If a profile was passed and its
 * application is not among the account's, the profile is removed and -1 is passed on instead of
 * its id. When the account has no application, an error message is added and the step does not
 * move.
 */
using Account.ServiceLayer;
using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;
using System.Linq;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Account;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class UserApplication : NavigableMessageControl
    {

        #region instance variables

        /// <summary>
        /// The account's application list; in this class it receives AccountId and Editable but not
        /// the profile id.
        /// </summary>
        private readonly AccountApplications m_accApplicationCtrl;
        private readonly Button m_returnButton;
        private readonly Button m_NextButton;


        #endregion

        /// <summary>
        /// Backed by view state; it reads -1 until set, and Next does nothing while it is below 0.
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
        /// Reads false while unset, while InitControl stores true when no Editable parameter
        /// arrives.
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
        /// NextButtonClick may reset this to -1 after removing the profile, and the next step then
        /// receives -1.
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
        /// Podaje  serwis operujący na profilach
        /// </summary>
        public static IProfileServices ProfileService
        {
            get
            {
                // The service is resolved through ObjectBuilder on each access.
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IProfileServices>());
            }
        }


        /// <summary>
        /// Podaje  serwis operujący na aplikacjach
        /// </summary>
        private static IApplicationServiceLayer AppService
        {
            get
            {
                return (RentaRel.Framework.ObjectBuilder.GetInstance<IApplicationServiceLayer>());
            }
        }
        /// <summary>
        /// Konstruktor
        /// </summary>
        public UserApplication()
        {
            m_accApplicationCtrl = new AccountApplications();                        
            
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

            TableCell ACCAPPLICATIONS_CELL = new TableCell();
            ACCAPPLICATIONS_CELL.Width = new Unit(100, UnitType.Percentage);


            // Build-time copy; LoadViewState and InitControl refresh it later through
            // FillControlState.
            this.m_accApplicationCtrl.AccountId = this.AccountId;
            this.m_accApplicationCtrl.Editable = this.Editable;         

            ACCAPPLICATIONS_CELL.Controls.Add(m_accApplicationCtrl);
                       

            HEADER_ROW.Cells.Add(ACCAPPLICATIONS_CELL);
            CONTENT_TABLE.Rows.Add(HEADER_ROW);

            //Przyciski
            HEADER_ROW = new TableRow();

            ACCAPPLICATIONS_CELL = new TableCell();
            ACCAPPLICATIONS_CELL.Width = new Unit(100, UnitType.Percentage);
            ACCAPPLICATIONS_CELL.ColumnSpan = 4;
            ACCAPPLICATIONS_CELL.HorizontalAlign = HorizontalAlign.Right;

            this.m_returnButton.ID = "m_returnButton";
            this.m_returnButton.Text = PolishResources.Return;
            ACCAPPLICATIONS_CELL.Controls.Add(m_returnButton);

            this.m_NextButton.ID = "m_NextButton";
            this.m_NextButton.Text = PolishResources.Next;
            ACCAPPLICATIONS_CELL.Controls.Add(m_NextButton);

            HEADER_ROW.Cells.Add(ACCAPPLICATIONS_CELL);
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
            // Attached in OnInit so postback clicks on the buttons reach these handlers.
            this.m_returnButton.Click += new System.EventHandler(this.ReturnButtonClick);

        }

        /// <summary>
        /// Obs³uga zdarzenia odczytania stranu
        /// </summary>      
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);

            // InitControl returns early on postbacks, so the restored account id and flag reach
            // the child here.
            FillControlState();
        }


        /// <summary>
        /// Obs³uga zdarzenia klikniêcia przyciski
        /// </summary>        
        private void NextButtonClick(object a_sender, EventArgs a_e)
        {
            int count = 0;
            // An AccountId below 0, such as the -1 default, skips everything: no message is added
            // and no navigation happens.
            if (AccountId >= 0)
            {
                // A page size of 1 is enough for the total count; the full list is fetched below
                // when a profile has to be checked.
                var applications = AppService.GetApplicationsForUser(AccountId, null, 0, 1, "", null, out count);
                // count is the total reported by the service, not the size of the one-item page.
                if (count > 0)
                {
                    // The profile is loaded only when ProfileId is above 0; otherwise null skips
                    // both the refetch and the removal.
                    ProfileDT profile = ProfileId > 0 ? ProfileService.GetById(ProfileId) : null;
                    // With a count of 1 the first page already holds the only application, so the
                    // full list is fetched only when there are more. Example: a count of 3
                    // refetches with a page size of 3.
                    if (profile != null && count > 1)
                        applications = AppService.GetApplicationsForUser(AccountId, null, 0, count, "", null, out count);
                    // This check looks at all applications of the account. If the profile's
                    // application is not among them, the profile is deleted.
                    if (profile != null && !applications.Any(app => app.Id == profile.Application.Id))
                    {
                        // Example: profile 7 belongs to application 12 and the account has
                        // applications 4 and 9, so profile 7 is removed and ProfileId becomes -1
                        // before the parameters are written.
                        ProfileService.RemoveProfile(ProfileId);
                        ProfileId = -1;
                    }

                    // Built after the possible removal, so the ProfileId sent on reflects the
                    // reset.
                    QueryArgNavigation nav = new QueryArgNavigation();
                    nav.Params.Add("Id", this.AccountId.ToString());
                    nav.Params.Add("Editable", this.Editable.ToString());
                    nav.Params.Add("ProfileId", this.ProfileId.ToString());
                    MoveNext(nav);
                }
                else
                    AddMessage(PolishResources.UserAppNoSelectError, VALIDATOR_TYPE.ERROR);
            }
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

            if (m_accApplicationCtrl != null)
                FillControlState();
        }

        /// <summary>
        /// Uzupe³nianie obiektów potomnych danymi
        /// </summary>
        private void FillControlState()
        {
            // Only the account id and the editable flag are passed to the child.
            m_accApplicationCtrl.AccountId = AccountId;
            m_accApplicationCtrl.Editable = Editable;
        }

    }
}
