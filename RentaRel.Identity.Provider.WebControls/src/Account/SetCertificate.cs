/*
 * Shows a system account's login name, system name, contact name and phone number in a header
 * table, above a panel that holds a save button. Setting AccountId to a new value calls
 * RefreshControls, which loads the account through the service layer and builds a new header. If
 * child controls already exist, the new header takes the old one's position in Controls. Otherwise
 * CreateChildControls later adds whichever header the field holds at that time.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework;
using RentaRel.Framework.Web.Utility;
using RentaRel.Identity.Provider.WebControls.Common;

using ISystemAccountServiceLayer = Account.ServiceLayer.Interfaces.ISystemAccountServiceLayer;
using SystemAccountDT = Account.ServiceLayer.SystemAccountDT;
using RentaRel.Identity.Provider.WebControls.Account.Utils;

namespace RentaRel.Identity.Provider.WebControls.Account {
    /// <summary>
    /// Shows the header details of a system account above a certificate save button.
    /// </summary>
    public class SetCertificate:MessageControl {
        protected Panel m_MainPanel;
        private readonly Button m_SaveButton;
        /// <summary>
        /// Starts as an empty Table and is replaced by each successful refresh. Only the instance
        /// present in Controls is rendered.
        /// </summary>
        private Table m_infoHeaderTable;
        private int m_accountId;

        /// <summary>
        /// Like the other account controls, the header is reloaded only when the id changes.
        /// </summary>
        public int AccountId {
            get {
                return m_accountId;
            }
            set {
                if(m_accountId == value) {
                    return;
                }
                m_accountId = value;
                RefreshControls();
            }
        }

        public string ButtonStyle {
            get;
            set;
        }

        public string LabelStyle {
            get;
            set;
        }

        public string TextBoxStyle {
            get;
            set;
        }

        public bool Editable {
            get;
            set;
        }

        /// <summary>
        /// Resolved from ObjectBuilder on every access instead of being cached.
        /// </summary>
        private static ISystemAccountServiceLayer AccountServiceLayer {
            get {
                return ObjectBuilder.GetInstance<ISystemAccountServiceLayer>();
            }
        }

        public SetCertificate() {
            m_infoHeaderTable = new Table();
            m_SaveButton = new Button();
            // The click handler is attached in the constructor, so it is already wired before any
            // postback event is raised.
            m_SaveButton.Click += SaveButtonClick;
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            m_MainPanel = new Panel();
        }

        protected override void CreateChildControls() {
            base.CreateChildControls();
            // Added first, so the header renders above the main panel, and RefreshAccountInfo can
            // later find it by reference in Controls.
            Controls.Add(m_infoHeaderTable);
            m_MainPanel.ID = "m_MainPanel";
            m_MainPanel.Width = Unit.Percentage(100);
            m_MainPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
            var tab = new Table {
                Width = Unit.Percentage(100)
            };
            tab.Style[HtmlTextWriterStyle.TextAlign] = "left";
            tab.CellSpacing = 2;
            tab.CellPadding = 2;
            var row = new TableRow();
            var cell = new TableCell {
                Width = Unit.Percentage(30)
            };
            cell.CssClass = "CSS_TextReq";
            row = new TableRow();
            cell = new TableCell {
                Width = Unit.Percentage(100),
                ColumnSpan=2,
                HorizontalAlign = HorizontalAlign.Right
            };
            m_SaveButton.ID = "m_SaveButton";
            m_SaveButton.Text = Resources.PolishResources.SaveCertificate;
            // ButtonStyle is read when the child controls are created, so it must be set before
            // that point to take effect.
            m_SaveButton.CssClass = ButtonStyle;
            cell.Controls.Add(m_SaveButton);
            row.Cells.Add(cell);
            tab.Rows.Add(row);
            m_MainPanel.Controls.Add(tab);
            Controls.Add(m_MainPanel);
        }

        protected override void OnPreRender(EventArgs a_e) {
            base.OnPreRender(a_e);
            ControlUtility.RegisterClientScript(this);
            ControlUtility.RegisterCss(this);
        }

        private void SaveButtonClick(Object a_sender, EventArgs a_e) { }

        private void RefreshControls() {
            // Delegates straight to RefreshAccountInfo, so both paths share the same skip rules
            // for the id and a null account.
            RefreshAccountInfo();
        }

        private void RefreshAccountInfo() {
            // Only negative ids are skipped; an id of 0 still reaches the service, and a null
            // result leaves the header unchanged.
            if(AccountId < 0) {
                return;
            }
            SystemAccountDT acc = AccountServiceLayer.GetAccountById(AccountId);
            if(acc == null) {
                return;
            }
            // The old reference is kept because the field is reassigned next, and the swap below
            // must locate the table that is actually in Controls.
            Table oldTable = m_infoHeaderTable;
            m_infoHeaderTable = InfoHeaderBuilder.GetHeaderTableNew(new Dictionary<string, string> {
                {Resources.PolishResources.AccountLoginName + ":", acc.Name},
                {Resources.PolishResources.SystemName + ":", acc.SystemName},
                {Resources.PolishResources.ContactPersonName + ":", acc.ContactFirstName + " " + acc.ContactSurname},
                {Resources.PolishResources.PhoneNumber + ":", acc.ContactPhoneNumber}
            });
            // Before child controls are created, the header is not in Controls yet, so storing it
            // in the field is enough for CreateChildControls to add it.
            if(ChildControlsCreated) {
                int index = Controls.IndexOf(oldTable);
                // IndexOf returns -1 when the old table is not a child. The new header is then
                // only kept in the field and is not inserted.
                if(index >= 0) {
                    Controls.RemoveAt(index);
                    Controls.AddAt(index, m_infoHeaderTable);
                }
            }
        }
    }
}
