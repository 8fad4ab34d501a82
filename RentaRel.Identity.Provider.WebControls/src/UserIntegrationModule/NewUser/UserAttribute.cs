/*
 * Wizard step that shows and saves the account's attribute values, with Return and Next buttons
 * beneath. The attribute control is obtained at runtime from AttributeControlLoader. On the first
 * request the account id, editable flag and profile id come from navigation parameters and are
 * kept in view state. The attribute control's own save button is hidden; Next calls its Save and
 * moves on only when the save succeeds or when no control was loaded. OnLoad and InitControl keep
 * the control's object id equal to the account id.
 */
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.UserIntegrationModule.Resources;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Identity.Provider.WebControls.UserIntegrationModule.NewUser
{
    public class UserAttribute : NavigableMessageControl
    {

        #region instance variables

        /// <summary>
        /// Not readonly because it is assigned in CreateChildControls; it is null when the loader
        /// returns nothing, which is checked before each use or before each call to
        /// FillControlState.
        /// </summary>
        private IAttributeControl m_accAttributeCtrl;
        private readonly Button m_returnButton;
        private readonly Button m_NextButton;


        #endregion

        /// <summary>
        /// Stored in view state; it reads -1 until InitControl sets it.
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
        /// Reads false while unset, though InitControl stores true when the parameter is missing.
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
        /// Konstruktor
        /// </summary>
        public UserAttribute()
        {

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

            TableCell ACCATTRIBUTE_CELL = new TableCell();
            ACCATTRIBUTE_CELL.Width = new Unit(100, UnitType.Percentage);

            // When the loader returns null, the attribute row is left out and only the button row
            // is rendered.
            this.m_accAttributeCtrl = AttributeControlLoader.LoadAttributeControl();
            if (m_accAttributeCtrl != null)
            {
                // Saving goes through NextButtonClick instead of the control's own button.
                m_accAttributeCtrl.IsSaveButtonVisible = false;
                m_accAttributeCtrl.ObjectId = AccountId;
                // Marks the edited object as an account, so ObjectId is read as an account id.
                m_accAttributeCtrl.ObjectType = AttributeControlConfig.GetGuid(typeof(Vip.DomainModel.Account.Account));
                Control ctrl = m_accAttributeCtrl as Control;
                ACCATTRIBUTE_CELL.Controls.Add(ctrl);

                HEADER_ROW.Cells.Add(ACCATTRIBUTE_CELL);
                CONTENT_TABLE.Rows.Add(HEADER_ROW);
            }

            //Przyciski
            HEADER_ROW = new TableRow();

            ACCATTRIBUTE_CELL = new TableCell();
            ACCATTRIBUTE_CELL.Width = new Unit(100, UnitType.Percentage);
            ACCATTRIBUTE_CELL.ColumnSpan = 4;
            ACCATTRIBUTE_CELL.HorizontalAlign = HorizontalAlign.Right;

            this.m_returnButton.ID = "m_returnButton";
            this.m_returnButton.Text = PolishResources.Return;
            ACCATTRIBUTE_CELL.Controls.Add(m_returnButton);

            this.m_NextButton.ID = "m_NextButton";
            this.m_NextButton.Text = PolishResources.Next;
            ACCATTRIBUTE_CELL.Controls.Add(m_NextButton);

            HEADER_ROW.Cells.Add(ACCATTRIBUTE_CELL);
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
            // Attached in OnInit so postback clicks are dispatched to these handlers.
            this.m_returnButton.Click += new System.EventHandler(this.ReturnButtonClick);

        }

        /// <summary>
        /// default control initialization
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // OnLoad follows view-state loading, so this re-copies the restored AccountId into the
            // attribute control in case it was built earlier with -1.
            if (m_accAttributeCtrl != null)
                FillControlState();
        }       

        /// <summary>
        /// Obs³uga zdarzenia klikniêcia przyciski
        /// </summary>        
        private void NextButtonClick(object a_sender, EventArgs a_e)
        {
            // Navigation happens only when the save succeeds. Without a loaded control there is
            // nothing to save.
            if (m_accAttributeCtrl == null || m_accAttributeCtrl.Save())
            {
                QueryArgNavigation nav = new QueryArgNavigation();
                nav.Params.Add("Id", this.AccountId.ToString());
                nav.Params.Add("Editable", this.Editable.ToString());
                nav.Params.Add("ProfileId", this.ProfileId.ToString());
                
                MoveNext(nav);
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

            // Return calls no Save, unlike Next.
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

            // On the first request the control may not exist yet; in that case CreateChildControls
            // and OnLoad set ObjectId instead.
            if (m_accAttributeCtrl != null)
                FillControlState();
        }

        /// <summary>
        /// Uzupe³nianie obiektów potomnych danymi
        /// </summary>
        private void FillControlState()
        {
            // ObjectId is the only value refreshed here; the object type and the hidden save
            // button are set once at build time.
            m_accAttributeCtrl.ObjectId = AccountId;
        } 
        
    }
}
