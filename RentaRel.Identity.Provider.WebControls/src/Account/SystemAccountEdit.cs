/*
 * Hosts the system account form inside a single tab with a Return button, and keeps the account id
 * and editable flag in view state across postbacks. On the first request InitControl reads Id and
 * Editable from the navigation arguments. On every request OnLoad copies both values into the
 * embedded SystemAccountDetails before its click handlers run. When the details control creates an
 * account it calls back with the new id, which is stored so later saves update that account.
 * Return goes back through MovePrev.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Account.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
namespace RentaRel.Identity.Provider.WebControls.Account
{
    /// <summary>
    /// Summary description for SystemAccountEdit.
    /// </summary>
    public class SystemAccountEdit : NavigableMessageControl
    {
        #region Private member fields

        /// <summary>
        /// Child controls are created once in the constructor and placed into the layout by
        /// CreateChildControls.
        /// </summary>
        private readonly TabControl m_accDetailsTab;
        private readonly SystemAccountDetails m_accDetalisCtrl;
        private readonly Button m_returnButton;
        private readonly TabControlItem m_systemDataTabItem = new TabControlItem();

        #endregion Private member fields

        #region Constructors

        public SystemAccountEdit()
        {
            m_accDetailsTab = new TabControl();
            m_accDetalisCtrl = new SystemAccountDetails();
            m_returnButton = new Button();
            // set default styles 
            LabelStyle = "CSS_Label";
            ButtonStyle = "CSS_Button";
            TextBoxStyle = "CSS_TextBox";
            CheckBoxStyle = "CSS_CheckBox"; 
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Account Id
        /// </summary>
        public Int32 AccountId
        {
            get
            {
                // View state is empty before InitControl stores a value, so -1 means no account
                // has been chosen; SystemAccountDetails treats negative ids as a new account.
                if (ViewState["AccountId"] != null)
                {
                    return (Int32)ViewState["AccountId"];
                }
                return -1;
            }
            set
            {
                ViewState["AccountId"] = value;
            }
        }

        /// <summary>
        /// Setup the css style for the manager control buttons.
        /// </summary>
        public string ButtonStyle { get; set; }

        /// <summary>
        /// Sets the CSS style of the checkbox control.
        /// </summary>
        /// <value>The check box style.</value>
        public string CheckBoxStyle { get; set; }

        /// <summary>
        /// If user is allowed to edit the account Details
        /// </summary>
        /// <value>true if user can else false</value>
        public Boolean Editable
        {
            get
            {
                // Defaults to false, so the form is read-only unless a true Editable value has
                // been stored.
                if (ViewState["Editable"] != null)
                {
                    return (Boolean)ViewState["Editable"];
                }
                return false;
            }
            set
            {
                ViewState["Editable"] = value;
            }
        }

        /// <summary>
        /// Setup the css style of labels.
        /// </summary>
        public string LabelStyle { get; set; }

        /// <summary>
        /// Setup the css style for the form input controls.
        /// </summary>
        public string TextBoxStyle { get; set; }

        #endregion Properties

        #region Overwritten navigation methods
        /// <summary>
        /// Loads the account id and the editable flag from the navigation parameters on the first request.
        /// </summary>
        /// <param name="a_NavigationArg">query string</param>
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);

            // Parameters are read only on the first request. Afterwards view state carries the
            // values, and SaveNewSystemAccount may have replaced the id.
            if (Page.IsPostBack)
            {
                return;
            }

            Boolean editable;
            // A missing or unparsable value leaves editable false; Boolean.TryParse accepts both
            // true and True.
            Boolean.TryParse(a_NavigationArg.Params["Editable"], out editable);

            Int32 accountId = -1;
            // TryParse writes 0 on failure and overrides the -1 initializer, so a missing Id gives
            // AccountId 0. The details form then looks up id 0 and, on save, takes the create
            // path, because only ids above 0 update.
            Int32.TryParse(a_NavigationArg.Params["Id"], out accountId);

            AccountId = accountId;
            Editable = editable;
        }
        #endregion Overwritten navigation methods

        #region Protected member methods

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            m_accDetailsTab.ID = "m_accDetailsTab";

            Table layoutTab = new Table();
            layoutTab.Width = new Unit(100, UnitType.Percentage);
            layoutTab.Style[HtmlTextWriterStyle.TextAlign] = "left";
            layoutTab.Width = new Unit(100, UnitType.Percentage);
            layoutTab.CellSpacing = 2;
            layoutTab.CellPadding = 2;
            TableRow tabRow;
            TableCell tabCell;

            tabRow = new TableRow();

            tabCell = new TableCell();
            tabCell.Width = new Unit(100, UnitType.Percentage);

            //system data contorl adding
            m_systemDataTabItem.Title = PolishResources.SystemData;
            m_systemDataTabItem.Controls.Add(m_accDetalisCtrl);

            m_accDetailsTab.Controls.Add(m_systemDataTabItem);

            tabCell.Controls.Add(m_accDetailsTab);
            tabRow.Cells.Add(tabCell);

            layoutTab.Rows.Add(tabRow);

            // Return button 
            tabRow = new TableRow();
            tabCell = new TableCell();
            tabCell.Width = new Unit(100, UnitType.Percentage);
            tabCell.ColumnSpan = 4;
            tabCell.HorizontalAlign = HorizontalAlign.Right;
            
            m_returnButton.ID = "m_returnButton";
            // The Return button is always shown, whatever Editable says.
            m_returnButton.Text = PolishResources.Return;
            m_returnButton.CssClass = ButtonStyle;

            tabCell.Controls.Add(m_returnButton);

            tabRow.Cells.Add(tabCell);
            
            layoutTab.Rows.Add(tabRow);
            Controls.Add(layoutTab);
        }

        #endregion Protected member methods

        #region Overwritten Web Control methods

        /// <summary>
        /// Attaches the event handlers.
        /// </summary>
        /// <param name="e"> </param>
        protected override void OnInit(EventArgs e)
        {
            // event handlers
            base.OnInit(e);
            m_returnButton.Click += ReturnButtonClick;

            // Subscribed in OnInit so the callback is in place before the Save click is processed.
            m_accDetalisCtrl.SaveNewSystemAccount += SaveNewSystemAccount; 
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // OnLoad comes before postback click events, so the details control already has the
            // current id and flag when its handlers run. Its own properties are not kept in view
            // state, so they must be set on every request.
            m_accDetalisCtrl.AccountId = AccountId;
            m_accDetalisCtrl.Editable = Editable;
        }

        protected override void OnPreRender(EventArgs e)
        {

            base.OnPreRender(e);

        }

        #endregion Overwritten Web Control methods

        #region Private member methods

        private void ReturnButtonClick(Object a_sender, EventArgs a_e)
        {
            // An empty QueryArgNavigation is passed, so no parameters go back to the previous
            // step.
            MovePrev(new QueryArgNavigation());
        }

        private void SaveNewSystemAccount(int a_id)
        {
            // Storing the id in view state makes the next Save on this page update the new account
            // instead of creating another.
            AccountId = a_id;
        }
        #endregion Private member methods
    }
}
