/*
 * Acts as a step in a navigable new-user flow, placing a SetNewPassword control, with its own
 * action button hidden, above Return and Next buttons. Next asks the inner control to save. The
 * control's SaveNewUserPassword event then calls back here with an account id, and when that id is
 * positive the callback activates the account and moves forward, passing Id, Editable and
 * ProfileId as query parameters. For a current user in the role named in the check, and when the
 * application count reported is 2, the callback first activates the account in one application,
 * creates a primary profile there, links it to the user's unit if one exists and targets the
 * RoleToProfile step. AccountId, Editable and ProfileId live in ViewState and are copied to the
 * inner control on first load and after view state is restored.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.LoginPasswordControls;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework;
using RentaRel.Framework.Environment;
using Account.ServiceLayer;
using RentaRel.Framework.Log;
using ProfileToHierarchy.ServiceLayer;
using Role.ServiceLayer;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.AuthorizationProviders;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class UserPassword : NavigableMessageControl
    {
        #region Non-public Fields

        private readonly SetNewPassword m_accPasswordCtrl;
        private readonly Button m_returnButton;
        private readonly Button m_NextButton;

        #endregion

        #region Properties

        /// <summary>
        /// Reads -1 when unset; SaveNewUserPassword fills it from the callback argument while it is
        /// still zero or below.
        /// </summary>
        public int AccountId
        {
            get
            {
                if (ViewState["AccountId"] != null)
                    return (int)ViewState["AccountId"];
                else
                    return -1;
            }
            set
            {
                ViewState["AccountId"] = value;
            }
        }

        public bool Editable
        {
            get
            {
                return ViewState["Editable"] != null && ((bool)ViewState["Editable"]);
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }

        /// <summary>
        /// Stays -1 unless navigation supplies it or the callback creates a profile; it is passed
        /// on in both directions.
        /// </summary>
        public int ProfileId
        {
            get
            {
                if (ViewState["ProfileId"] != null)
                    return (int)ViewState["ProfileId"];
                else
                    return -1;
            }
            set
            {
                ViewState["ProfileId"] = value;
            }
        }

        private static IUserAccountServiceLayer AccService
        {
            get
            {
                return ObjectBuilder.GetInstance<IUserAccountServiceLayer>();
            }
        }       

        #endregion
        #region Constructors

        public UserPassword()
            : base()
        {
            this.m_accPasswordCtrl = new SetNewPassword();
            this.m_returnButton = new Button();
            this.m_NextButton = new Button();
        }

        #endregion
        #region Method

        /// <summary>
        /// The inner control takes this step's AccountId and Editable, and its own action button is
        /// hidden so that Next is the only way to trigger its save.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
          
			Table table = new Table();
			table.Width = new Unit(100, UnitType.Percentage);
			table.Style[HtmlTextWriterStyle.TextAlign] = "left";
			table.Width = new Unit(100, UnitType.Percentage);
			table.CellSpacing = 2;
			table.CellPadding = 2;
			
			TableRow row = new TableRow();
			TableCell cell = new TableCell();
			cell.Width = new Unit(100, UnitType.Percentage);

            m_accPasswordCtrl.AccountId = AccountId;
            m_accPasswordCtrl.Editable = Editable;
            m_accPasswordCtrl.HiddenActionButton = true;
            cell.Controls.Add(this.m_accPasswordCtrl);
			row.Cells.Add(cell);
		    table.Rows.Add(row);
			
			row = new TableRow();
			cell = new TableCell();
			cell.Width = new Unit( 100 , UnitType.Percentage);
			cell.ColumnSpan = 4;
			cell.HorizontalAlign = HorizontalAlign.Right;

            m_returnButton.ID = "m_returnButton";
            m_returnButton.Text = PolishResources.Return;
            cell.Controls.Add(this.m_returnButton);

            m_NextButton.ID = "m_NextButton";
            m_NextButton.Text = PolishResources.Next;
            cell.Controls.Add(this.m_NextButton);

			row.Cells.Add(cell);
		    table.Rows.Add(row);

            this.Controls.Add(table);
        }

        #endregion
        #region Event handling

        /// <summary>
        /// Subscribing to SaveNewUserPassword makes a successful save drive navigation; Next itself
        /// never navigates.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.m_NextButton.Click += new EventHandler(NextButtonClick);
            this.m_returnButton.Click += new EventHandler(ReturnButtonClick);
            this.m_accPasswordCtrl.SaveNewUserPassword += SaveNewUserPassword;
        }

        /// <summary>
        /// AccountId and Editable read from ViewState, so they are copied to the inner control once
        /// their saved values are back.
        /// </summary>
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            FillControlState();
        }

        private void NextButtonClick(object a_sender, EventArgs a_e)
        {
            this.m_accPasswordCtrl.SaveData();
        }

        /// <summary>
        /// An AccountId that is already set wins over the argument. For example, AccountId -1 with
        /// a_AccId 42 becomes 42. If both are zero or below, nothing happens and the step does not
        /// move.
        /// </summary>
        private void SaveNewUserPassword(int a_AccId)
        {
            if (AccountId <= 0)
                AccountId = a_AccId;
            if (AccountId > 0)
            {
                var navArg = new QueryArgNavigation();
                var user = AuthorizationProviderFactory.CurrentUser as UserInfoFull;
                if (user != null && user.IsInRole("VIP_APP_LCL_EDT"))
                {
                    var appSL = ObjectBuilder.GetInstance<IApplicationServiceLayer>();
                    var appId = -1;
                    var name = string.Empty;
                    int all;
                    // The null arguments apply no filters; all receives the total number of
                    // applications reported for the user.
                    var apps=appSL.GetApplicationsForUser(user.AccountInfo.Id, null, null, null, null, null, out all);
                    var profilesSL = ObjectBuilder.GetInstance<global::Role.ServiceLayer.Interfaces.IProfileServices>();
                    // Profile creation runs only when that count is exactly 2; for any other count
                    // it is skipped and navArg.Key stays unset.
                    if (all == 2)
                    {
                        // The loop keeps the last listed application whose Id is not 1. If none
                        // qualifies, appId stays -1 and name stays empty, and those values are
                        // still used below.
                        foreach (var app in apps.Where(a_app => a_app.Id != 1))
                        {
                            appId = app.Id;
                            name = app.Name;
                        }

                        appSL.ActivateAccountInApplication(AccountId, appId);
                        // Creates a Primary profile named after the chosen application, starting
                        // now, for the new account.
                        ProfileDT newProfile = profilesSL.CreateNew(name, null, Vip.DomainModel.Role.ProfileType.Primary, DateTimeApp.Now, null, appId, AccountId);
                        if (newProfile != null)
                        {
                            ProfileId = newProfile.Id;

                            // The unit is looked up for that same application; when there is none,
                            // the profile is left without a unit.
                            var unitId = user.GetUserUnit(appId);
                            if (unitId.HasValue)
                            {
                                // Add new profile to unit
                                var srv = ObjectBuilder.GetInstance<global::ProfileToHierarchy.ServiceLayer.Interfaces.IProfileServices>();
                                srv.SaveProfile2Unit(ProfileId, unitId.Value);
                            }
                        }

                        navArg.Key = "RoleToProfile";
                    }
                }

                // Activation runs on every path that reaches here, whether or not the profile
                // branch ran.
                ActivateAccount(AccountId);

                // These three parameters match those sent by Return, so the neighbouring steps can
                // read them in their InitControl.
                navArg.Params.Add("Id", AccountId.ToString());
                navArg.Params.Add("Editable", Editable.ToString());
                navArg.Params.Add("ProfileId", ProfileId.ToString());

                MoveNext(navArg);
            }
        }

        /// <summary>
        /// Goes back a step without saving, carrying the current state along.
        /// </summary>
        private void ReturnButtonClick(object a_sender, EventArgs a_e)
        {
            var navArg = new QueryArgNavigation();
            navArg.Params.Add("Id", AccountId.ToString());
            navArg.Params.Add("Editable", Editable.ToString());
            navArg.Params.Add("ProfileId", ProfileId.ToString());
            MovePrev(navArg);
        }

        void ActivateAccount(int a_AccId)
        {
            AccService.ActivateAccount(AccountId);
        }

        /// <summary>
        /// Reads state from navigation parameters only on the first load; on postback the values
        /// already in ViewState are kept. A missing key keeps the default (Editable true, Id and
        /// ProfileId -1), but a value that fails to parse becomes false or 0, because TryParse
        /// writes that on failure.
        /// </summary>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
			base.InitControl(a_NavigationArg);
			if (Page.IsPostBack)
				return;

            var isEditable = true;
            var accountId = -1;
            var profileId = -1;
            if (a_NavigationArg != null && a_NavigationArg.Params.Count > 0)
            {
                if (a_NavigationArg.Params.ContainsKey("Editable"))
                    Boolean.TryParse(a_NavigationArg.Params["Editable"], out isEditable);
                if (a_NavigationArg.Params.ContainsKey("Id"))
                    Int32.TryParse(a_NavigationArg.Params["Id"], out accountId);
                if (a_NavigationArg.Params.ContainsKey("ProfileId"))
                    Int32.TryParse(a_NavigationArg.Params["ProfileId"], out profileId);
            }

            AccountId = accountId;
            Editable = isEditable;
            ProfileId = profileId;

            // Copies the fresh values into the inner control so it shows the right account on this
            // first render.
            if (m_accPasswordCtrl != null)
                FillControlState();
        }

        void FillControlState()
        {
            m_accPasswordCtrl.AccountId = AccountId;
            m_accPasswordCtrl.Editable = Editable;
        }

        #endregion
    }
}
