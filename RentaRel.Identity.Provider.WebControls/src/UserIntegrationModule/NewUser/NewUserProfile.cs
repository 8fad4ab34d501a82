/*
 * Wizard step that hosts the profile details editor for the account passed in. On the first
 * request, InitControl parses Id, Editable and ProfileId into view state. FillControlState copies
 * them into the editor then, and again after view state is restored on each postback. The Next
 * button asks the editor to save, and the editor's save events lead to SaveNewProfile, which
 * stores the returned profile and application ids and calls MoveNext. The Return button calls
 * MovePrev with the stored ids.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Profile;
using RentaRel.Identity.Provider.ServiceLayer;


namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class NewUserProfile : NavigableMessageControl
    {
        private readonly ProfileDetails m_ProfileDetails;
        readonly Button m_returnButton;
        readonly Button m_NextButton;

        public int AccountId
        {
            get
            {
                if (this.ViewState["AccountId"] != null)
                    return (int)this.ViewState["AccountId"];
                else return -1;
            }
            set { this.ViewState["AccountId"] = value; }
        }
        public bool Editable
        {
            get { return ((this.ViewState["Editable"] != null)) && ((bool)this.ViewState["Editable"]); }
            set { this.ViewState["Editable"] = value; }
        }
        public int ProfileId
        {
            get
            {
                if (this.ViewState["ProfileId"] != null)
                    return (int)this.ViewState["ProfileId"];
                else return -1;
            }
            set { this.ViewState["ProfileId"] = value; }
        }
        public int ApplicationId
        {
            get
            {
                if (this.ViewState["ApplicationId"] != null)
                    return (int)this.ViewState["ApplicationId"];
                else return -1;
            }
            set { this.ViewState["ApplicationId"] = value; }
        }
        public NewUserProfile()
            : base()
        {
            // Child controls are created in the constructor, so OnInit can wire their events and
            // FillControlState can configure the editor before CreateChildControls places it.
            m_ProfileDetails = new ProfileDetails();
            m_returnButton = new Button();
            m_NextButton = new Button();
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            Table mainTbl = new Table();
            mainTbl.Width = new Unit(100, UnitType.Percentage);
            mainTbl.Style[HtmlTextWriterStyle.TextAlign] = "left";
            mainTbl.Width = new Unit(100, UnitType.Percentage);
            mainTbl.CellSpacing = 2;
            mainTbl.CellPadding = 2;

            TableRow tblRow = new TableRow();
            TableCell tblCell = new TableCell();
            tblCell.Width = new Unit(100, UnitType.Percentage);

            // The editor is configured here with the same four settings as in FillControlState, so
            // whether the layout is built before or after the ids arrive, the later call leaves
            // the editor matching view state.
            m_ProfileDetails.AccountId = AccountId;
            m_ProfileDetails.Editable = Editable;
            m_ProfileDetails.ProfileId = ProfileId;
            m_ProfileDetails.HiddenActionButton = true;

            tblCell.Controls.Add(m_ProfileDetails);
            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);

            tblRow = new TableRow();
            tblCell = new TableCell();
            tblCell.Width = new Unit(100, UnitType.Percentage);
            tblCell.ColumnSpan = 4;
            tblCell.HorizontalAlign = HorizontalAlign.Right;

            m_returnButton.ID = "m_returnButton";
            m_returnButton.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Return;
            tblCell.Controls.Add(m_returnButton);

            m_NextButton.ID = "m_NextButton";
            m_NextButton.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Next;
            tblCell.Controls.Add(m_NextButton);

            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);

            this.Controls.Add(mainTbl);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            m_NextButton.Click += new EventHandler(NextButtonClick);
            m_returnButton.Click += new EventHandler(ReturnButtonClick);
            // Both save events share one handler, so new and existing profiles continue the wizard
            // the same way.
            m_ProfileDetails.SaveNewProfile += new Action<int, int>(SaveNewProfile);
            m_ProfileDetails.SaveExistUserProfile += new Action<int, int>(SaveExistUserProfile);
        }
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            FillControlState();
        }
        void NextButtonClick(object a_sender, EventArgs a_e)
        {

            // This handler only triggers the save; moving on depends on the editor raising one of
            // its save events.
            m_ProfileDetails.SaveData();

        }

        void ReturnButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation NavigationArgument = new QueryArgNavigation();
            NavigationArgument.Params.Add("Id", AccountId.ToString());
            NavigationArgument.Params.Add("Editable", Editable.ToString());
            NavigationArgument.Params.Add("ProfileId", ProfileId.ToString());
            // Sends the current ids back with no Key set, leaving the target to MovePrev.
            MovePrev(NavigationArgument);
        }
        /// <summary>
        /// Stores both ids before navigating, but only Id, Editable and ProfileId go into the
        /// arguments; ApplicationId stays in this control's view state. Unlike MainAccountData, it
        /// accepts any profile id, including non-positive ones.
        /// </summary>
        private void SaveNewProfile(int a_profileId, int a_appId)
        {
            ProfileId = a_profileId;
            ApplicationId = a_appId;

            QueryArgNavigation NavigationArgument = new QueryArgNavigation();
            NavigationArgument.Params.Add("Id", AccountId.ToString());
            NavigationArgument.Params.Add("Editable", Editable.ToString());
            NavigationArgument.Params.Add("ProfileId", ProfileId.ToString());
            MoveNext(NavigationArgument);
        }
        private void SaveExistUserProfile(int a_profileId, int a_appId) { SaveNewProfile(a_profileId, a_appId); }

        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {

            base.InitControl(a_NavigationArg);
            // Only the first request parses arguments; postbacks rely on view state and the
            // LoadViewState override.
            if (Page.IsPostBack)
                return;

            bool editable = true;
            int id = -1;
            int profile = -1;

            // There is no fallback to stored state here: missing arguments leave Editable true and
            // both ids -1, while an unparsable value becomes false or 0 through TryParse.
            if (a_NavigationArg != null && a_NavigationArg.Params.Count > 0)
            {
                if (a_NavigationArg.Params.ContainsKey("Editable"))
                {
                    bool.TryParse(a_NavigationArg.Params["Editable"], out editable);
                }
                if (a_NavigationArg.Params.ContainsKey("Id"))
                {
                    int.TryParse(a_NavigationArg.Params["Id"], out id);
                }
                if (a_NavigationArg.Params.ContainsKey("ProfileId"))
                {
                    int.TryParse(a_NavigationArg.Params["ProfileId"], out profile);
                }
            }

            AccountId = id;
            Editable = editable;
            ProfileId = profile;

            if (m_ProfileDetails != null)
            {
                FillControlState();
            }
        }
        /// <summary>
        /// Pushes the stored ids and flag into the editor and always sets HiddenActionButton to
        /// true; it is called from InitControl on first requests and from LoadViewState on
        /// postbacks.
        /// </summary>
        private void FillControlState()
        {
            m_ProfileDetails.AccountId = AccountId;
            m_ProfileDetails.Editable = Editable;
            m_ProfileDetails.ProfileId = ProfileId;
            m_ProfileDetails.HiddenActionButton = true;
        }
    }
}
