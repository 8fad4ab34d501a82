/*
 * A WebForms control that shows and edits one role: name, symbol, description, type and active
 * state, with Save and Activate/Deactivate buttons. On the first load, InitControl reads the role
 * id and edit flag from navigation parameters, and ViewState keeps them across postbacks. OnInit
 * wires the button clicks, and CreateChildControls builds the table layout. OnPreRender runs after
 * click handlers and reloads the role from the service, so the page shows the saved state. Each
 * service call is wrapped in domain-event registrations that turn outcomes into user messages. A
 * newly created role's id is passed to the host through SaveNewRole.
 */
using System;
using System.Web.UI;
using RentaRel.Framework;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Framework.AuthorizationProviders;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.UserInfoExtensions;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using Role.ServiceLayer.Interfaces;
using Role.ServiceLayer;

namespace RentaRel.Identity.Provider.WebControls.Role.Role
{
    public class RoleDetails : NavigableMessageControl
    {
        /// <summary>
        /// Called with the new role's id after SaveButtonClick creates a role. SaveButtonClick
        /// invokes it directly, so the host must assign it before a new role can be saved. RoleEdit
        /// does this in its OnInit.
        /// </summary>
        public Action<int> SaveNewRole;

        #region Controls
        protected System.Web.UI.WebControls.TextBox m_roleNameTb;
        protected System.Web.UI.WebControls.TextBox m_roleSymbolTb;
        protected TextBoxControl m_roleDescTb;
        protected DropDownListControl m_roleType;
        protected System.Web.UI.WebControls.Label m_roleTypeInfo;
        protected System.Web.UI.WebControls.Label m_roleIsActiveInfo;
        protected System.Web.UI.WebControls.Label m_roleIsActiveValueInfo;
        protected System.Web.UI.WebControls.Button m_saveButton;
        protected System.Web.UI.WebControls.Button m_activateButton;
        protected System.Web.UI.WebControls.Panel m_editPanel;
        #endregion

        #region Style
        public string LabelStyle { get; set; }
        public string TextBoxStyle { get; set; }        
        public string CheckBoxStyle { get; set; }
        public string ButtonStyle { get; set; }        
        #endregion

        #region Services
        /// <summary>
        /// Each access asks ObjectBuilder for an IRoleServices instance. The property itself stores
        /// nothing.
        /// </summary>
        public static IRoleServices RoleService
        {
            get
            {
                return ObjectBuilder.GetInstance<IRoleServices>();
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// INPUT/OUTPUT
        /// </summary>
        public int RoleId
        {
            get
            {
                // Returns -1 when nothing is stored. SaveButtonClick treats any id that is not
                // positive as a new role, and FillControls skips the lookup for negative ids.
                return ViewState["RoleId"] != null ? (int)ViewState["RoleId"] : -1;

            }
            set
            {
                ViewState["RoleId"] = value;                

            }
        }

        /// <summary>
        /// INPUT
        /// </summary>
        public bool Editable
        {
            get
            {
                // Defaults to false, so the control is read-only unless a caller sets the flag.
                return ViewState["Editable"] != null ? (bool)ViewState["Editable"] : false;
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// The child controls are created here rather than in CreateChildControls, so OnInit can
        /// attach click handlers and FillControls can set their values before or without building
        /// the layout.
        /// </summary>
        public RoleDetails()
        {
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox";

            m_roleNameTb = new System.Web.UI.WebControls.TextBox();
            m_roleSymbolTb = new System.Web.UI.WebControls.TextBox();
            m_roleDescTb = new TextBoxControl();
            m_roleType = new DropDownListControl();
            m_roleTypeInfo = new System.Web.UI.WebControls.Label();
            m_roleIsActiveInfo = new System.Web.UI.WebControls.Label();
            m_roleIsActiveValueInfo = new System.Web.UI.WebControls.Label();
            m_editPanel = new System.Web.UI.WebControls.Panel();
            m_saveButton = new System.Web.UI.WebControls.Button();
            m_activateButton = new System.Web.UI.WebControls.Button();
        }
        #endregion

        #region Public methods
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            #region Edit panel
            // The fixed ids keep postback values and events bound to the same controls on every
            // request.
            m_editPanel.ID = "m_editPanel";
            m_editPanel.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            m_editPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";


            System.Web.UI.WebControls.Table editPanel = new System.Web.UI.WebControls.Table();
            editPanel.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            editPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
            editPanel.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            editPanel.CellSpacing = 2;
            editPanel.CellPadding = 2;

            System.Web.UI.WebControls.TableRow row = new System.Web.UI.WebControls.TableRow();
            System.Web.UI.WebControls.TableCell cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = "CSS_TextReq";
            cell.Width = new System.Web.UI.WebControls.Unit(15, System.Web.UI.WebControls.UnitType.Percentage);

            var label = new System.Web.UI.WebControls.Label();
            label.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            // The asterisk marks a required field. Name and symbol are the fields whose emptiness
            // the rename events report.
            label.Text = PolishResources.Name + "*:";
            cell.Controls.Add(label);

            row.Cells.Add(cell);

            m_roleNameTb.ID = "m_roleNameTb";
            m_roleNameTb.Width = new System.Web.UI.WebControls.Unit(98, System.Web.UI.WebControls.UnitType.Percentage);
            m_roleNameTb.CssClass = TextBoxStyle;
            // The name is limited to 30 characters and, below, the symbol to 20 and the
            // description to 250.
            m_roleNameTb.MaxLength = 30;

            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = LabelStyle;
            // The widths across the first row are 15 + 35 + 5 + 20 + 5 + 20 percent, which add up
            // to 100.
            cell.Width = new System.Web.UI.WebControls.Unit(35, System.Web.UI.WebControls.UnitType.Percentage);
            cell.Controls.Add(m_roleNameTb);

            row.Cells.Add(cell);

            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = "CSS_TextReq";
            cell.Width = new System.Web.UI.WebControls.Unit(5, System.Web.UI.WebControls.UnitType.Percentage);

            label = new System.Web.UI.WebControls.Label();
            label.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            label.Text = PolishResources.Symbol + "*:";
            cell.Controls.Add(label);

            row.Cells.Add(cell);

            m_roleSymbolTb.ID = "m_roleSymbolTb";
            m_roleSymbolTb.Width = new System.Web.UI.WebControls.Unit(98, System.Web.UI.WebControls.UnitType.Percentage);
            m_roleSymbolTb.CssClass = TextBoxStyle;
            m_roleSymbolTb.MaxLength = 20;

            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = LabelStyle;
            cell.Width = new System.Web.UI.WebControls.Unit(20, System.Web.UI.WebControls.UnitType.Percentage);
            cell.Controls.Add(m_roleSymbolTb);

            row.Cells.Add(cell);

            editPanel.Rows.Add(row);

            // No new row is created here, so the type label and dropdown become the fifth and
            // sixth cells of the same first row as name and symbol.
            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = "CSS_TextReq";
            cell.Width = new System.Web.UI.WebControls.Unit(5, System.Web.UI.WebControls.UnitType.Percentage);

            label = new System.Web.UI.WebControls.Label();
            label.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            label.Text = PolishResources.Type + "*:";
            cell.Controls.Add(label);

            row.Cells.Add(cell);

            m_roleType.ID = "m_roleType";

            m_roleTypeInfo.ID = "m_roleTypeInfo";           
            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = LabelStyle;
            cell.Width = new System.Web.UI.WebControls.Unit(20, System.Web.UI.WebControls.UnitType.Percentage);
            // The dropdown and the read-only label share one cell. FillControls shows the dropdown
            // only for a new role and shows the label once the role exists, so the type cannot be
            // changed after creation.
            cell.Controls.Add(m_roleType);
            cell.Controls.Add(m_roleTypeInfo);

            row.Cells.Add(cell);

            editPanel.Rows.Add(row);

            row = new System.Web.UI.WebControls.TableRow();
            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = LabelStyle;
            cell.VerticalAlign = System.Web.UI.WebControls.VerticalAlign.Top;
            cell.Width = new System.Web.UI.WebControls.Unit(15, System.Web.UI.WebControls.UnitType.Percentage);

            label = new System.Web.UI.WebControls.Label();
            label.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            label.Text = PolishResources.Description + ":";
            cell.Controls.Add(label);

            row.Cells.Add(cell);

            cell = new System.Web.UI.WebControls.TableCell();
            cell.CssClass = LabelStyle;

            m_roleDescTb.ID = "m_roleDescTb";
            m_roleDescTb.TextMode = System.Web.UI.WebControls.TextBoxMode.MultiLine;
            m_roleDescTb.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            m_roleDescTb.CssClass = TextBoxStyle;
            m_roleDescTb.MaxLength = 250;
            m_roleDescTb.Wrap = true;
            m_roleDescTb.Height = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Pixel);
            cell.Controls.Add(m_roleDescTb);

            // A span of 5 plus the label cell covers the six cells of the first row.
            cell.ColumnSpan = 5;

            row.Cells.Add(cell);
            editPanel.Rows.Add(row);

            row = new System.Web.UI.WebControls.TableRow();

            m_roleIsActiveInfo.ID = "m_roleIsActiveInfo";
            m_roleIsActiveInfo.CssClass = "CSS_BlueText";
            m_roleIsActiveInfo.Text = PolishResources.Activity;

            // Starts as "No" in the inactive style. ActivateButtonClick reads this label's text to
            // choose between activating and deactivating, so the label must reflect the role's
            // state.
            m_roleIsActiveValueInfo.ID = "m_roleIsActiveValueInfo";
            m_roleIsActiveValueInfo.CssClass = "CSS_NO";
            m_roleIsActiveValueInfo.Text = PolishResources.No;

            cell = new System.Web.UI.WebControls.TableCell();
            cell.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Left;
            cell.Controls.Add(m_roleIsActiveInfo);
            cell.Controls.Add(m_roleIsActiveValueInfo);

            row.Cells.Add(cell);
            editPanel.Rows.Add(row);

            row = new System.Web.UI.WebControls.TableRow();
            cell = new System.Web.UI.WebControls.TableCell();
            cell.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            // A span of 6 makes the button cell cover the full table width, with both buttons
            // aligned right.
            cell.ColumnSpan = 6;
            cell.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Right;

            m_activateButton.ID = "m_activateButton";
            m_activateButton.Text = PolishResources.Active;
            m_activateButton.Visible = true;
            m_activateButton.CssClass = ButtonStyle;
            cell.Controls.Add(m_activateButton);

            m_saveButton.ID = "m_saveButton";
            m_saveButton.Text = PolishResources.Save;
            m_saveButton.Visible = true;
            m_saveButton.CssClass = ButtonStyle;
            cell.Controls.Add(m_saveButton);

            row.Cells.Add(cell);
            editPanel.Rows.Add(row);

            m_editPanel.Controls.Add(editPanel);

            Controls.Add(m_editPanel);
            #endregion

            #region Info panel
            System.Web.UI.WebControls.Table infoTable = new System.Web.UI.WebControls.Table();
            infoTable.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            infoTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            infoTable.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
            infoTable.CellSpacing = 2;
            infoTable.CellPadding = 2;

            Controls.Add(infoTable);
            #endregion          
        }

        #endregion

        #region Eventhandling
        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);

            // The handlers are attached during Init so they exist before ASP.NET raises postback
            // click events.
            m_saveButton.Click += SaveButtonClick;
            m_activateButton.Click += ActivateButtonClick;
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            // FillControls runs before SetEnableProperty, and both run after the click handlers.
            // Values changed by a click are therefore overwritten with the service's current data,
            // and Editable is applied last.
            FillControls();
            SetEnableProperty();
        }
        #endregion

        #region Public methods
        public override void InitControl(QueryArgNavigation a_aNavigationArg)
        {
            base.InitControl(a_aNavigationArg);

            // On a postback the id and flag already come from ViewState. Parsing again would
            // overwrite a RoleId set after a new role was saved.
            if (this.Page.IsPostBack)
                return;

            bool editable;
            // A missing or unparsable "Editable" leaves the value false.
            bool.TryParse(a_aNavigationArg.Params["Editable"], out editable);

            int id;
            if (!int.TryParse(a_aNavigationArg.Params["Id"], out id))
            {
                // A missing or non-numeric "Id" means a new role.
                id = -1;
            }
            RoleId = id;
            Editable = editable;
        }
        #endregion

        #region Private methods
        private void ActivateButtonClick(object a_sender, EventArgs a_e)
        {
            // The choice rests on the label text: "Yes" means the role is active and is now
            // deactivated, and anything else activates it.
            if (m_roleIsActiveValueInfo.Text.Equals(PolishResources.Yes))
            {    
                // Each registration is disposed at the end of its using block, so only events
                // raised by this one service call add a message.
                using (Vip.DomainModel.Events.DomainEvents.DeactivationSuccess.Register(() =>
                                                                                            {
                                                                                                AddMessage(PolishResources.DeactivatingRoleSuccess + ".", VALIDATOR_TYPE.Info);
                                                                                            }))
                {
                    using (Vip.DomainModel.Events.DomainEvents.DeactivationError.Register(() => AddMessage(PolishResources.DeactivatingRoleError + ".", VALIDATOR_TYPE.Error)))
                    {
                        RoleService.DeactivateRole(RoleId);
                    }
                }
                // The labels and button text are flipped whatever the service reported. For an
                // existing role, FillControls then reloads them from the service during
                // OnPreRender.
                m_roleIsActiveValueInfo.Text = PolishResources.No;
                m_roleIsActiveValueInfo.CssClass = "CSS_NO";
                m_activateButton.Text = PolishResources.Active;
            }
            else
            {
                // Activation success is reported through ActionSuccess, the same event that
                // SaveButtonClick listens to for a completed save.
                using (Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(() =>
                                                                                      {
                                                                                          AddMessage(PolishResources.ActivatingRoleSuccess + ".", VALIDATOR_TYPE.Info);
                                                                                      }))
                {
                    using (Vip.DomainModel.Events.DomainEvents.ActivationError.Register(() => AddMessage(PolishResources.ActivatingRoleError + ".", VALIDATOR_TYPE.Error)))
                    {
                        RoleService.ActivateRole(RoleId);
                    }
                }
                m_roleIsActiveValueInfo.Text = PolishResources.Yes;
                m_roleIsActiveValueInfo.CssClass = "CSS_Yes";
                m_activateButton.Text = PolishResources.Deactive;
            }
        }     

        private void SaveButtonClick(object a_sender, EventArgs a_e)
        {
            // Five nested registrations map save outcomes to messages. Disposing them in reverse
            // order at the end limits them to events raised during this click.
            using (Vip.DomainModel.Events.DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.SaveCompleted + ".", VALIDATOR_TYPE.Info)))
            {
                using (Vip.DomainModel.Events.DomainEvents.Error.Register(() => AddMessage(PolishResources.ErrorOccuredMsg + ".", VALIDATOR_TYPE.Error)))
                {
                    using (Vip.DomainModel.Events.DomainEvents.RenameErrorNameExist.Register(() => AddMessage(PolishResources.SymbolExistError + ".", VALIDATOR_TYPE.Error)))
                    {
                        using (Vip.DomainModel.Events.DomainEvents.RenameErrorEmptyName.Register(() => AddMessage(PolishResources.FillField + "'" + PolishResources.Name + "'.", VALIDATOR_TYPE.Error)))
                        {
                            using (Vip.DomainModel.Events.DomainEvents.RenameErrorEmptySymbol.Register(() => AddMessage(PolishResources.FillField + "'" + PolishResources.Symbol + "'.", VALIDATOR_TYPE.Error)))
                            {

                                // An existing role is validated with its own id and then renamed.
                                // For a new role, IsValid gets null instead.
                                if (RoleId > 0)
                                {
                                    if (RoleService.IsValid(m_roleSymbolTb.Text, RoleId, m_roleNameTb.Text))
                                    {
                                        RoleService.Rename(RoleId, m_roleNameTb.Text, m_roleSymbolTb.Text, m_roleDescTb.Text);
                                    }
                                }
                                else
                                {
                                    // If validation fails, no role is created and the id stays as
                                    // it was.
                                    if (!RoleService.IsValid(m_roleSymbolTb.Text, null, m_roleNameTb.Text))
                                        return;

                                    // A single-character dropdown value is used as the type code;
                                    // for example, a value of one character yields that character.
                                    // Any other length falls back to 'R'.
                                    var type = m_roleType.SelectedValue.Length == 1 ? m_roleType.SelectedValue[0] : 'R';

                                    var newRole = RoleService.CreateNew(m_roleNameTb.Text, m_roleSymbolTb.Text, m_roleDescTb.Text, type);

                                    // The current user's constraint applications decide where the
                                    // role is activated. With exactly one, the new role is
                                    // activated in that application; with none or several, no
                                    // activation happens here.
                                    var constraints = (AuthorizationProviderFactory.CurrentUser as UserInfo).GetConstraintsApplications();

                                    if (constraints.Length == 1)
                                        RoleService.ActivateInApplication(newRole.Id, constraints[0]);

                                    // Storing the id in ViewState makes later postbacks treat the
                                    // role as existing. The callback lets the host keep the same
                                    // id, because RoleEdit pushes its own RoleId back into this
                                    // control on every load.
                                    RoleId = newRole.Id;
                                    
                                    SaveNewRole(newRole.Id);
                                    // FillControls then sets this to Editable, because RoleId is
                                    // now positive.
                                    m_activateButton.Visible = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void SetEnableProperty()
        {
            // The chained assignment disables the whole edit panel and hides Save together
            // whenever Editable is false.
            m_saveButton.Visible = m_editPanel.Enabled = Editable;
        }

        private void FillControls()
        {
            m_roleTypeInfo.Visible = false;

            // The option values are ROLE_TYPE values converted to one-character strings, which is
            // the form SaveButtonClick reads back as the type code.
            m_roleType.AddOptionDefault(Convert.ToChar(Vip.DomainModel.Role.ROLE_TYPE.ROLE).ToString(), PolishResources.Role);
            m_roleType.AddOption(Convert.ToChar(Vip.DomainModel.Role.ROLE_TYPE.GROUP).ToString(), PolishResources.Group);  

            // A new role has nothing to activate and no stored data to show, so the type dropdown
            // stays visible.
            if (RoleId < 0)
            {
                m_activateButton.Visible = false;
                return;
            }

            var role = RoleService.GetById(RoleId);

            // For an id the service does not find, the control keeps the defaults from
            // CreateChildControls.
            if (role ==null)
            {
                return;
            }

            // The text boxes are filled only on the first load. This runs after the click
            // handlers, so filling on a postback would replace what the user typed.
            if (!Page.IsPostBack)
            {
                m_roleNameTb.Text = role.Name;
                m_roleSymbolTb.Text = role.Symbol;
                m_roleDescTb.Text = role.Description;
            }
            m_roleIsActiveValueInfo.CssClass = role.IsActive ? "CSS_YES" : "CSS_NO";
            m_roleIsActiveValueInfo.Text = role.IsActive ? PolishResources.Yes : PolishResources.No;

            m_roleType.Visible = false;
            m_roleTypeInfo.Visible = true;
            m_roleTypeInfo.Text = role.Type == Convert.ToChar(Vip.DomainModel.Role.ROLE_TYPE.GROUP) ? PolishResources.Group : PolishResources.Role;
            m_activateButton.Text = role.IsActive ? PolishResources.Deactive : PolishResources.Active;
            // The activate button is shown for an existing role only when editing is allowed.
            m_activateButton.Visible = Editable;
        }        

        #endregion
    }
}
