/*
 * Final step of a new-user wizard: it shows a read-only summary of an account and its
 * applications, with buttons that send the user back to earlier steps or out to the application
 * start page. On the first, non-postback request, InitControl parses the navigation arguments into
 * view state. When a positive profile id arrived, it fills the summary table through
 * FillControlInfo. CreateChildControls lays out the title, the summary table and the buttons, and
 * OnInit wires the buttons. Each handler either builds a QueryArgNavigation from the stored ids
 * and calls MovePrev, or redirects away.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.ServiceLayer;
using System.Web;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class FinishWizard : NavigableMessageControl
    {
        /// <summary>
        /// Buttons are created once in the constructor, so OnInit can attach Click handlers before
        /// CreateChildControls gives them IDs and places them.
        /// </summary>
        readonly Button m_returnButton;
        readonly Button m_NextButton;
        readonly Button m_NewAccount;
        readonly Button m_FinishButton;

        /// <summary>
        /// Created in the constructor rather than in CreateChildControls, so FillControlInfo can
        /// add rows to it during InitControl whether or not the layout has been built yet;
        /// CreateChildControls only positions this same instance.
        /// </summary>
        Table m_infoTable;

        /// <summary>
        /// Kept in view state so the ids survive postbacks; each int property reads -1 when nothing
        /// has been stored, for example before InitControl has run.
        /// </summary>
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
        /// <summary>
        /// Reads false when nothing is stored, whereas InitControl's default for a missing Editable
        /// argument is true.
        /// </summary>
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
        public FinishWizard()
            : base()
        {
            m_returnButton = new Button();
            m_NextButton = new Button();
            m_infoTable = new Table();
            m_NewAccount = new Button();
            m_FinishButton = new Button();
            m_infoTable.CssClass = "CSS_InfoTable";

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The layout is a single-column table with four rows: title, summary table, navigation
            // buttons and finish button.
            Table mainTbl = new Table();
            mainTbl.Width = new Unit(100, UnitType.Percentage);
            mainTbl.Style[HtmlTextWriterStyle.TextAlign] = "left";
            mainTbl.Width = new Unit(100, UnitType.Percentage);
            mainTbl.CellSpacing = 2;
            mainTbl.CellPadding = 2;

            TableRow tblRow = new TableRow();
            TableCell tblCell = new TableCell();
            tblCell.Width = new Unit(100, UnitType.Percentage);
            tblCell.CssClass = "CSS_LabelTitle";
            tblCell.Text = UserIntegrationModule.Resources.PolishResources.FinishTitle + ": ";
            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);

            tblRow = new TableRow();
            tblCell = new TableCell();

            m_infoTable.Width = new Unit(70, UnitType.Percentage);
            tblCell.Controls.Add(m_infoTable);
            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);

            tblRow = new TableRow();
            tblCell = new TableCell();
            tblCell.Width = new Unit(100, UnitType.Percentage);
            tblCell.ColumnSpan = 4;
            tblCell.HorizontalAlign = HorizontalAlign.Right;

            // Fixed IDs keep the buttons' client names stable across requests, so a postback from
            // a button reaches its Click handler.
            m_returnButton.ID = "m_returnButton";
            m_returnButton.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Return;
            tblCell.Controls.Add(m_returnButton);

            m_NextButton.ID = "m_NextButton";
            m_NextButton.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.NewProfile;
            tblCell.Controls.Add(m_NextButton);

            m_NewAccount.ID = "m_NewAccount";
            m_NewAccount.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.NewAccount;
            tblCell.Controls.Add(m_NewAccount);

            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);

            tblRow = new TableRow();
            tblCell = new TableCell();
            tblCell.Width = new Unit(100, UnitType.Percentage);
            tblCell.ColumnSpan = 4;
            tblCell.HorizontalAlign = HorizontalAlign.Right;
            m_FinishButton.ID = "m_FinishButton";
            m_FinishButton.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.FinishButton;
            tblCell.Controls.Add(m_FinishButton);

            tblRow.Cells.Add(tblCell);
            mainTbl.Rows.Add(tblRow);

            this.Controls.Add(mainTbl);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Handlers are attached during Init, early enough for postback click events to be
            // raised later in the page lifecycle.
            m_NextButton.Click += new EventHandler(NextButtonClick);
            m_returnButton.Click += new EventHandler(ReturnButtonClick);
            m_NewAccount.Click += new EventHandler(ReturnNewAccountClick);
            m_FinishButton.Click += new EventHandler(FinishButtonClick);
        }
        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
        }
        /// <summary>
        /// Sends the current account to the step registered under "NewUserProfile", passing
        /// ProfileId as the literal -1 rather than the stored profile id. Editable travels as
        /// bool.ToString(), i.e. "True" or "False", which the next step's bool.TryParse reads back.
        /// </summary>
        void NextButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation NavigationArgument = new QueryArgNavigation();
            NavigationArgument.Params.Add("Id", AccountId.ToString());
            NavigationArgument.Params.Add("Editable", Editable.ToString());
            NavigationArgument.Params.Add("ProfileId", "-1");
            NavigationArgument.Key = "NewUserProfile";
            MovePrev(NavigationArgument);
        }

        /// <summary>
        /// Resets the account id to -1 and targets the "MainAccountData" step, keeping only the
        /// Editable flag from the current state.
        /// </summary>
        void ReturnNewAccountClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation NavigationArgument = new QueryArgNavigation();
            NavigationArgument.Params.Add("Id", "-1");
            NavigationArgument.Params.Add("Editable", Editable.ToString());
            NavigationArgument.Params.Add("ProfileId", "-1");
            NavigationArgument.Key = "MainAccountData";
            MovePrev(NavigationArgument);
        }

        /// <summary>
        /// Unlike the other two handlers, it sets no Key, so the target is left to MovePrev. It
        /// hands back the stored account and profile ids unchanged.
        /// </summary>
        void ReturnButtonClick(object a_sender, EventArgs a_e)
        {
            QueryArgNavigation NavigationArgument = new QueryArgNavigation();
            NavigationArgument.Params.Add("Id", AccountId.ToString());
            NavigationArgument.Params.Add("Editable", Editable.ToString());
            NavigationArgument.Params.Add("ProfileId", ProfileId.ToString());

            MovePrev(NavigationArgument);
        }

        void FinishButtonClick(object a_sender, EventArgs a_e)
        {
            // TrimEnd avoids a double slash: an application at the site root has ApplicationPath
            // "/", giving "/Default.aspx", while "/app" gives "/app/Default.aspx".
            string url = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/Default.aspx";

            // The one-argument Redirect ends the current response, so nothing after it runs in
            // this request.
            HttpContext.Current.Response.Redirect(url);
        }

        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {

            base.InitControl(a_NavigationArg);
            // Arguments are parsed only on the first request; on postbacks the ids come back from
            // view state and the summary is not rebuilt here.
            if (Page.IsPostBack)
                return;

            // Defaults used when an argument is missing: editable true, account and profile id -1.
            bool editable = true;
            int id = -1;
            int profile = -1;

            if (a_NavigationArg != null && a_NavigationArg.Params.Count > 0)
            {
                if (a_NavigationArg.Params.ContainsKey("Editable"))
                {
                    // A default survives only when its key is absent. A present but unparsable
                    // value is replaced by TryParse's result of false or 0, e.g. Editable "yes"
                    // becomes false and Id "abc" becomes 0.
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

            // The summary is filled only for a positive profile id, so -1 (missing) or 0
            // (unparsable) leaves the table empty. The data itself is then loaded by AccountId,
            // not by ProfileId.
            if (ProfileId > 0)
                FillControlInfo();
        }

        /// <summary>
        /// Appends label/value rows to m_infoTable for the account loaded through
        /// UserInfo(AccountId): surname, first name, login and identifier, then three rows per
        /// application. Every value taken from UserInfo is HTML-encoded before it goes into a
        /// cell's Text, because Text is written to the page as markup.
        /// </summary>
        void FillControlInfo()
        {
            UserInfo ui = new UserInfo(AccountId);

            TableRow tr = new TableRow();
            TableCell tc = new TableCell();
            tc.CssClass = "CSS_LabelInfo";
            tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.SurName;
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.CssClass = "CSS_TextInfo";
            tc.Text = HttpUtility.HtmlEncode(ui.Name);
            tr.Cells.Add(tc);
            m_infoTable.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.CssClass = "CSS_LabelInfo";
            tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.FirstName;
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.CssClass = "CSS_TextInfo";
            tc.Text = HttpUtility.HtmlEncode(ui.FirstName);
            tr.Cells.Add(tc);
            m_infoTable.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.CssClass = "CSS_LabelInfo";
            tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Login;
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.CssClass = "CSS_TextInfo";
            tc.Text = HttpUtility.HtmlEncode(ui.Login);
            tr.Cells.Add(tc);
            m_infoTable.Rows.Add(tr);

            tr = new TableRow();
            tc = new TableCell();
            tc.CssClass = "CSS_LabelInfo";
            tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Ident;
            tr.Cells.Add(tc);
            tc = new TableCell();
            tc.CssClass = "CSS_TextInfo";
            tc.Text = HttpUtility.HtmlEncode(ui.UserId);
            tr.Cells.Add(tc);
            m_infoTable.Rows.Add(tr);

            // A null or empty application list yields a single Application row showing the None
            // text instead of per-application rows.
            if ((ui.Applications != null) && (ui.Applications.Count > 0))
            {
                // Each application adds three rows: its name, its main profile and its roles, so
                // two applications add six rows after the four account rows.
                foreach (UserApplicationInfo app in ui.Applications)
                {
                    tr = new TableRow();
                    tc = new TableCell();
                    tc.CssClass = "CSS_LabelInfo";
                    tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Application;
                    tr.Cells.Add(tc);
                    tc = new TableCell();
                    tc.CssClass = "CSS_TextInfo";
                    tc.Text = HttpUtility.HtmlEncode(app.ApplicationName);
                    tr.Cells.Add(tc);
                    m_infoTable.Rows.Add(tr);

                    tr = new TableRow();
                    tc = new TableCell();
                    tc.CssClass = "CSS_TextInfo";
                    tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.MainProfile;
                    tr.Cells.Add(tc);
                    tc = new TableCell();
                    tc.CssClass = "CSS_TextInfo";
                    tc.Text = HttpUtility.HtmlEncode(app.MainProfile);
                    tr.Cells.Add(tc);
                    m_infoTable.Rows.Add(tr);

                    tr = new TableRow();
                    tc = new TableCell();
                    tc.CssClass = "CSS_TextInfo";
                    tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Role;
                    tr.Cells.Add(tc);
                    // Roles are listed one per row in a nested full-width table inside the value
                    // cell; for example, roles "A" and "B" give a nested table of two rows. With a
                    // null or empty role list, the cell shows the None text instead.
                    if ((app.Roles != null) && (app.Roles.Count > 0))
                    {
                        Table inTable = new Table();
                        inTable.Width = new Unit(100, UnitType.Percentage);
                        foreach (string role in app.Roles)
                        {
                            TableCell inTc = new TableCell();
                            TableRow inTr = new TableRow();
                            inTc.Text = HttpUtility.HtmlEncode(role);
                            inTr.Cells.Add(inTc);
                            inTable.Rows.Add(inTr);
                        }
                        tc = new TableCell();
                        tc.CssClass = "CSS_TextInfo";
                        tc.Controls.Add(inTable);
                        tr.Cells.Add(tc);
                        m_infoTable.Rows.Add(tr);
                    }
                    else
                    {
                        tc = new TableCell();
                        tc.CssClass = "CSS_TextInfo";
                        tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.None;
                        tr.Cells.Add(tc);
                        m_infoTable.Rows.Add(tr);
                    }
                }
            }
            else
            {
                tr = new TableRow();
                tc = new TableCell();
                tc.CssClass = "CSS_LabelInfo";
                tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.Application;
                tr.Cells.Add(tc);
                tc = new TableCell();
                tc.CssClass = "CSS_TextInfo";
                tc.Text = RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources.PolishResources.None;
                tr.Cells.Add(tc);
                m_infoTable.Rows.Add(tr);
            }
        }
    }
}
