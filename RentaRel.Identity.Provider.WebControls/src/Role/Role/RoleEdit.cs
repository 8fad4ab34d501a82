/*
 * Combines RoleDetails and GroupRole in two tabs, with a button that navigates back. On the first
 * load, InitControl reads the role id and edit flag, and ViewState keeps them. OnLoad then copies
 * both values into the children on every request. When RoleDetails creates a role, it reports the
 * id through SaveNewRole, and this control stores it so the next OnLoad passes it down again.
 * OnPreRender shows the group tab only for an existing role of group type.
 */
namespace RentaRel.Identity.Provider.WebControls.Role.Role
{
    using System;
    using System.Web.UI;
    using RentaRel.Framework;
    using RentaRel.Identity.Provider.WebControls.Common;
    using RentaRel.Framework.Web.Core;
    using RentaRel.Framework.Web.Core.Navigation;
    using RentaRel.Framework.Web.Navigation.QueryNavigator;
    using RentaRel.Framework.Web.WebControls;
    using RentaRel.Identity.Provider.WebControls.Role.Resources;
    using global::Role.ServiceLayer;
    using global::Role.ServiceLayer.Interfaces;

    [ToolboxData("<{0}:RoleEdit runat=server></{0}:RoleEdit>")]
    public class RoleEdit : NavigableMessageControl
    {
        #region Controls
        private readonly TabControl m_RoleDetailsTc;
        private readonly TabControlItem m_RoleDataTab = new TabControlItem();
        private readonly TabControlItem m_GroupRoleTab; 
        private readonly System.Web.UI.WebControls.Button m_ReturnButton;
        private readonly RoleDetails m_RoleDetails;
        private readonly GroupRole m_GroupRole; 
        #endregion

        #region Services
        public static IRoleServices RoleService
        {
            get
            {
                return ObjectBuilder.GetInstance<IRoleServices>();
            }
        }
        #endregion

        #region Style
        public string ButtonStyle { get; set; }
        public string LabelStyle { get; set; }
        public string TextBoxStyle { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// INPUT/OUTPUT
        /// </summary>
        public int RoleId
        {
            get
            {
                // The id is stored under the ViewState key "ProfileId". The getter returns -1 when
                // the key is unset.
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
        /// INPUT
        /// </summary>
        public bool Editable
        {
            get
            {
                // Defaults to false when no value has been stored.
                return ViewState["Editable"] != null ?
                                              (bool)ViewState["Editable"] :
                                              false;
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }
        #endregion

        #region Ctor
        /// <summary>
        /// The children are created in the constructor so OnInit can subscribe to their events
        /// before CreateChildControls runs.
        /// </summary>
        public RoleEdit()
        {
            m_RoleDetailsTc = new TabControl();
            m_RoleDataTab = new TabControlItem();
            m_GroupRoleTab = new TabControlItem();
            m_RoleDetails = new RoleDetails();
            m_GroupRole = new GroupRole();
            m_ReturnButton = new System.Web.UI.WebControls.Button();
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
        }
        #endregion

        #region Public methods
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            var table = new System.Web.UI.WebControls.Table();
            table.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            table.CellSpacing = 2;
            table.CellPadding = 2;

            System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
            cell.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);

            // The first tab holds the details form, and the second holds GroupRole, whose
            // visibility OnPreRender decides.
            m_RoleDataTab.Title = PolishResources.RoleData;
            m_RoleDataTab.Controls.Add(m_RoleDetails);
            m_RoleDetailsTc.Controls.Add(m_RoleDataTab);

            m_GroupRoleTab.Title = PolishResources.RoleInGroup;
            m_GroupRoleTab.Controls.Add(m_GroupRole);
            m_RoleDetailsTc.Controls.Add(m_GroupRoleTab);

            cell.Controls.Add(m_RoleDetailsTc);
            row.Cells.Add(cell);
            table.Rows.Add(row);

            row = new System.Web.UI.WebControls.TableRow();
            cell = new System.Web.UI.WebControls.TableCell();
            cell.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            cell.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;

            m_ReturnButton.ID = "m_returnButton";
            m_ReturnButton.Text = PolishResources.Return;
            m_ReturnButton.CssClass = ButtonStyle;
            cell.Controls.Add(m_ReturnButton);
            
            row.Cells.Add(cell);
            table.Rows.Add(row);

            Controls.Add(table);
        }

        public override void InitControl(QueryArgNavigation a_navigationArg)
        {
            base.InitControl(a_navigationArg);

            // On a postback, ViewState keeps the id, including one set through SaveNewRole, so
            // navigation parameters are not read again.
            if (Page.IsPostBack)
                return;

            bool editable;
            bool.TryParse(a_navigationArg.Params["Editable"], out editable);

            int id;
            // A missing or non-numeric "Id" gives -1, which the children treat as a new role.
            if (!int.TryParse(a_navigationArg.Params["Id"], out id))
            {
                id = -1;
            }
            RoleId = id;
            Editable = editable;
        }

        #endregion

        #region Eventhandling
        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            m_ReturnButton.Click += ReturnButtonClick;
            // RoleDetails invokes this delegate directly after creating a role, so the
            // subscription must exist before any save click.
            m_RoleDetails.SaveNewRole += SaveNewRole;
        }

        protected override void OnLoad(EventArgs a_e)
        {
            base.OnLoad(a_e);
            // This runs on every request before postback click events. It overwrites the
            // children's own ViewState values, which makes this control's RoleId and Editable
            // authoritative.
            m_RoleDetails.RoleId = m_GroupRole.RoleId = RoleId;
            m_RoleDetails.Editable = m_GroupRole.Editable = Editable;          
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            var role = RoleService.GetById(RoleId);
            // This is evaluated after click handlers, so a group just created in this request
            // shows its tab in the same response. Negative ids and roles the service does not find
            // hide the tab.
            m_GroupRoleTab.Visible = m_GroupRole.Enabled = RoleId > 0 && role != null && role.Type == Convert.ToChar(Vip.DomainModel.Role.ROLE_TYPE.GROUP);
        }     

        private void ReturnButtonClick(object a_sender, EventArgs a_e)
        {
            // Navigates back with empty arguments.
            MovePrev(new QueryArgNavigation());
        }

        private void SaveNewRole(int a_roleId)
        {
            // Saved to ViewState so the next OnLoad gives both children the new id rather than -1.
            RoleId = a_roleId;
        }
        #endregion

    }
}
