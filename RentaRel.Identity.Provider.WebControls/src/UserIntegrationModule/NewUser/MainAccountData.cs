/*
 * First step of the new-user wizard: it hosts the account details editor and moves on once that
 * editor reports a saved account. The Next button only asks the editor to save. The editor's save
 * events call SaveNewUserAccount, which records the id in view state and in ControlState and calls
 * MoveNext with the ids as query arguments. On the first request, InitControl takes the ids from
 * navigation arguments or, when none arrived, from ControlState. FillControlState pushes them into
 * the editor then and again after view state is restored on postbacks.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class MainAccountData : NavigableMessageControl, IControlState<MyFirstState>
    {
        private Account.UserAccountDetails m_accDetalisCtrl;
        readonly Button m_returnButton;
        readonly Button m_NextButton;

        MyFirstState m_ControlState;
        /// <summary>
        /// Created on first access, so the getter never returns null; a fresh instance has
        /// AccountId 0.
        /// </summary>
        public MyFirstState ControlState
        {
            get
            {
                if (m_ControlState == null)
                {
                    m_ControlState = new MyFirstState();
                }
                return m_ControlState;
            }
            set { m_ControlState = value; }
        }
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
        public MainAccountData()
            : base()
        {
            // The editor and buttons are built in the constructor so OnInit can subscribe to their
            // events before the layout exists.
            m_accDetalisCtrl = new Account.UserAccountDetails();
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
            // The editor receives the stored account id but is made editable unconditionally here,
            // while FillControlState copies the stored Editable flag; the editor ends up with
            // whichever value was set last.
            m_accDetalisCtrl.AccountId = AccountId;
            m_accDetalisCtrl.Editable = true;
            tblCell.Controls.Add(m_accDetalisCtrl);

            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);



            tblRow = new TableRow();
            tblCell = new TableCell();
            tblCell.Width = new Unit(100, UnitType.Percentage);
            tblCell.ColumnSpan = 4;
            tblCell.HorizontalAlign = HorizontalAlign.Right;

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
            // Both editor events lead to the same handler, so newly created and existing accounts
            // continue the wizard the same way.
            m_accDetalisCtrl.SaveNewUserAccount += new Action<int>(SaveNewUserAccount);
            m_accDetalisCtrl.SaveExistUserAccount += new Action<int>(SaveExistUserAccount);
        }



        #region EventHandlers
        void NextButtonClick(object a_sender, EventArgs a_e)
        {

            // This handler only triggers the save; navigation happens only if the editor raises
            // one of its save events, which SaveNewUserAccount handles.
            m_accDetalisCtrl.SaveData();
        }




        #endregion
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            // Re-applies the restored ids to the editor on postbacks, since InitControl returns
            // early on those requests.
            FillControlState();
        }
        #region private methods
        /// <summary>
        /// Ignores non-positive ids, so a save that reports 0 or -1 keeps the user on this step. A
        /// positive id is written to view state first; then the current ids are copied into
        /// ControlState and sent as Id, Editable and ProfileId to MoveNext.
        /// </summary>
        private void SaveNewUserAccount(int a_id)
        {
            if (a_id > 0)
            {
                AccountId = a_id;
                ControlState.AccountId = AccountId;
                ControlState.ProfileId = ProfileId;
                ControlState.IsEnable = Editable;

                QueryArgNavigation NavigationArgument = new QueryArgNavigation();
                NavigationArgument.Params.Add("Id", AccountId.ToString());
                NavigationArgument.Params.Add("Editable", Editable.ToString());
                NavigationArgument.Params.Add("ProfileId", ProfileId.ToString());

                MoveNext(NavigationArgument);
            }
        }
        private void SaveExistUserAccount(int a_id) { SaveNewUserAccount(a_id); }
        #endregion
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);
            if (Page.IsPostBack)
                return;

            bool editable = true;
            int id = -1;
            int profile = -1;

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
            else
            {
                // With no navigation arguments, the ids come from ControlState, but only when it
                // holds a positive AccountId. The 0 of a fresh state leaves id -1, editable true
                // and profile -1.
                if (ControlState != null && ControlState.AccountId > 0)
                {
                    id = ControlState.AccountId;
                    editable = ControlState.IsEnable;
                    profile = ControlState.ProfileId;
                }
            }

            AccountId = id;
            Editable = editable;
            ProfileId = profile;

            if (m_accDetalisCtrl != null)
            {
                FillControlState();
            }
        }
        /// <summary>
        /// Copies the ids from view state into the editor. It runs from InitControl on first
        /// requests and from LoadViewState on postbacks, and always sets HiddenActiveButton to
        /// true.
        /// </summary>
        private void FillControlState()
        {
            m_accDetalisCtrl.AccountId = AccountId;
            m_accDetalisCtrl.Editable = Editable;
            m_accDetalisCtrl.HiddenActiveButton = true;
        }
    }
    /// <summary>
    /// Holds the account id, profile id and editable flag that MainAccountData copies in before
    /// moving on and reads back when it arrives without navigation arguments; all members default
    /// to null, 0 or false.
    /// </summary>
    public class MyFirstState : RentaRel.Framework.Web.Core.Navigation.QueryNavigator.IPersistedState
    {
        private int m_profileId;
        public string Key
        {
            get;
            set;
        }

        public int AccountId
        {
            get;
            set;
        }
        public int ProfileId
        {
            get { return m_profileId; }
            set { m_profileId = value; }
        }
        public bool IsEnable
        {
            get;
            set;
        }
    }
}
