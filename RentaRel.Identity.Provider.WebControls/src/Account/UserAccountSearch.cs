/*
 * Shows a searchable list of user accounts inside a SearchPanel. CreateChildControls builds the
 * panel, its result grid columns and three templates, and the templates store the text boxes,
 * buttons and dialog they create in this control's fields. Search criteria pass through
 * ControlState: once the panel has validated them, SaveState copies the text boxes into the state,
 * and FindItems reads them from there to query the account service and build a DataTable.
 * LoadState puts the boxes, sort order, selection and paging back from the same state. The toolbar
 * buttons either navigate to the "UserAccountEdit" command with an Id and an Editable flag, or
 * remove the selected account behind a confirmation dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Utility;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.Common;
using Account.ServiceLayer;
using RentaRel.Framework;
using Vip.DomainModel.Events;
using Vip.DomainModel.Account;

namespace RentaRel.Identity.Provider.WebControls.Account {

	///<summary>
	/// Lista użytkowników (z wyszukiwarką)
	///</summary>
	public class UserAccountSearch
		: ClaimDrivenControl, IControlState<UserAccountStateItem> {

		#region Fields
		/// <summary>
		/// Backing field for ControlState. It is created lazily and holds the criteria and grid
		/// settings kept between requests. It is the only place FindItems reads criteria from, so
		/// text box values reach a search only after SaveState has copied them here.
		/// </summary>
		private UserAccountStateItem m_ControlState;

		protected SearchPanel m_searchPanel;
		
		/// <summary>
		/// These text boxes are created by CriteriaBoxTemplate, not by this class. They stay null
		/// until the search panel instantiates that template, and LoadState and SaveState
		/// dereference them.
		/// </summary>
		protected TextBoxControlExt m_AccFirstNameTB;
		protected TextBoxControlExt m_AccSurnameTB;
		protected TextBoxControlExt m_AccIdentTB;
		protected TextBoxControlExt m_AccIdentSecondTB;
		protected TextBoxControlExt m_AccCityTB;
		protected TextBoxControlExt m_AccLoginNameTB;

		/// <summary>
		/// Assigned by GeneralToolbarTemplate (New) and SelectedItemToolbarTemplate (the other
		/// three). OnPreRender and SetConfirmBinding use them directly, so both templates must have
		/// been instantiated before prerender.
		/// </summary>
		protected Button m_NewButton;
		protected Button m_ShowButton;
		protected Button m_EditButton;
		protected Button m_RemoveButton;

		/// <summary>
		/// Confirmation dialog created by SelectedItemToolbarTemplate. Its ElementID is set to the
		/// remove button's ClientID in SetConfirmBinding and in RemoveClick.
		/// </summary>
		private DialogBoxControl m_confirm;

		/// <summary>
		/// Message callbacks built once in the constructor. RemoveClick registers them only for the
		/// length of a single removal call.
		/// </summary>
		private readonly Action RemoveError;
		private readonly Action RemoveSuccess;
		#endregion

		#region Styles
		/// <summary>
		/// Klasa arkusza styli dla etykiet
		/// </summary>
		public string LabelStyle { get; set; }
		/// <summary>
		/// Klasa arkusza styli dla pól do wpisywania tekstu
		/// </summary>
		public string TextBoxStyle { get; set; }
		/// <summary>
		/// Klasa arkusza styli dla przycisków
		/// </summary>
		public string ButtonStyle { get; set; }
		/// <summary>
		/// Klasa arkusza styli dla teksu
		/// </summary>
		public string TextStyle { get; set; }
		#endregion

		#region Service property
		/// <summary>
		/// Looked up through ObjectBuilder on each access instead of being kept in a field.
		/// </summary>
		private static IUserAccountServiceLayer AccService {
			get { return ObjectBuilder.GetInstance<IUserAccountServiceLayer>(); }
		}
		#endregion

		#region IControlState<UserAccountStateItem> Members
		/// <summary>
		/// Stan kontrolki
		/// </summary>
		public UserAccountStateItem ControlState {
			get {
				// A fresh state has the result panel visible. Every other member keeps its
				// default: null strings and null sort and paging values.
				if (m_ControlState == null) {
					m_ControlState = new UserAccountStateItem()
					                 	{
					                 		ResultPanelVisible = true
					                 	};
				}
				return m_ControlState;
			}
			set { m_ControlState = value; }
		}
		#endregion

		/// <summary>
		/// Konto, w zakresie którego wyświetlane są użytkownicy
		/// </summary>
		public int ConstraintAccountId { get; set; }

		#region Constructor
		/// <summary>
		/// Konstruktor klasy
		/// </summary>
		public UserAccountSearch()
			: base() {
			// Default CSS classes. CreateChildControls and the templates read these properties, so
			// a value set after construction but before child controls are built takes effect.
			LabelStyle = "CSS_Label";
			ButtonStyle = "CSS_Button";
			TextBoxStyle = "CSS_TextBox";
			TextStyle = "CSS_Text";
			// Both callbacks report through AddMessage. A failed removal is shown with the INFO
			// type and a successful one with SUCCESS.
			RemoveError = () => AddMessage(Resources.PolishResources.RemoveError, VALIDATOR_TYPE.INFO);
			RemoveSuccess = () => AddMessage(Resources.PolishResources.RemoveSuccess, VALIDATOR_TYPE.SUCCESS);
		}
		#endregion

		#region Render
		/// <summary>
		/// Tworzy kontrole podrzędne
		/// </summary>
		protected override void CreateChildControls() {
            // Clearing first keeps a repeated call from adding a second search panel next to the
            // first.
            this.Controls.Clear();
			base.CreateChildControls();

			// The panel gets FindItems as its search delegate. Each template gets an Owner
			// reference back to this control so it can put the controls it creates into this
			// control's fields.
			m_searchPanel = new SearchPanel() {
				ID = "m_searchPanel",
				CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
				GeneralToolbarTemplate = new GeneralToolbarTemplate { Owner = this },
				SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
				SearchErrorDomainEvent = DomainEvents.SearchError,
				// definicja delegata szukajacego
				FindItemsDelegate = FindItems,
				LabelClass = LabelStyle,
				ButtonClass = ButtonStyle
			};
			// ValidatingCriteria can cancel a search when a text box fails validation.
			// ValidatedCriteria calls SaveState, which stores the entered criteria where FindItems
			// reads them.
			m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
			m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
			this.Controls.Add(m_searchPanel);

			//konfiguracja grida
			GridControlExt grid = m_searchPanel.ResultGrid;
			// "Id" is the data key, so SelectedValues holds account ids. The click handlers pass
			// them on as the "Id" navigation parameter or convert them with Convert.ToInt32.
			grid.DataKeyField = "Id";

			GridControlColumn gridColumn = new GridControlColumn();
			gridColumn.Width = new Unit(120);
			gridColumn.Sortable = true;
			gridColumn.DataField = "Name";
			gridColumn.HeaderText = Resources.PolishResources.Login;
			grid.Columns.Add(gridColumn);
			// The login column is the grid's default sort column.
			grid.DefaultSortColumn = gridColumn.DataField;

			gridColumn = new GridControlColumn();
			gridColumn.Width = new Unit(120);
			gridColumn.Sortable = true;
			gridColumn.DataField = "FirstName";
			gridColumn.HeaderText = Resources.PolishResources.FirstName;
			grid.Columns.Add(gridColumn);

			gridColumn = new GridControlColumn();
			gridColumn.Width = new Unit(140);
			gridColumn.Sortable = true;
			gridColumn.DataField = "Surname";
			gridColumn.HeaderText = Resources.PolishResources.Surname;
			grid.Columns.Add(gridColumn);

			gridColumn = new GridControlColumn();
			gridColumn.Width = new Unit(160);
			gridColumn.Sortable = true;
			gridColumn.DataField = "PrimaryId";
			gridColumn.HeaderText = Resources.PolishResources.PrimaryId;
			grid.Columns.Add(gridColumn);

			gridColumn = new GridControlColumn();
			gridColumn.Width = new Unit(150);
			gridColumn.Sortable = true;
			gridColumn.DataField = "SecondaryId";
			gridColumn.HeaderText = Resources.PolishResources.SecondaryId;
			grid.Columns.Add(gridColumn);

			// City is the only column added with sorting turned off.
			gridColumn = new GridControlColumn();
			gridColumn.Width = new Unit(120);
			gridColumn.Sortable = false;
			gridColumn.DataField = "City";
			gridColumn.HeaderText = Resources.PolishResources.City;
			grid.Columns.Add(gridColumn);

		}

		///<summary>
		/// Odczyt wartości do ograniczenia kont	
		///</summary>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);
			// Registers this control's ConstraintAccountId with ClaimDrivenModifier under a
			// ClaimAccountUnitRestriction expression. FindItems passes that value on to the
			// service only when it is positive.
			ClaimDrivenModifier.AddControlToModify(this.ClientID, "ConstraintAccountId",
			        new ClaimsDrivenModifierExpression("VIP_HUNT_LCL_EDT", ExpressionType.ClaimAccountUnitRestriction)); 
		}

		/// <summary>
		/// Renderowanie przed wysłaniem do przeglądarki
		/// </summary>
		protected override void OnPreRender(EventArgs a_e) {
			base.OnPreRender(a_e);
            ControlUtility.RegisterClientScript(this);
            ControlUtility.RegisterCss(this);  
			// The Show button is always hidden here. The New button is shown only when
			// ConstraintApplications is empty.
			m_ShowButton.Visible = false;
			m_NewButton.Visible = ConstraintApplications.Length == 0;
			// Binding the dialog during prerender uses the remove button's ClientID after the
			// control tree is complete.
			SetConfirmBinding();
		}
        
        private void SetConfirmBinding() {
            m_confirm.ElementID = m_RemoveButton.ClientID;
        }

		#endregion

		#region State management
		/// <summary>
		/// Odczytanie stanu kontrolki z ukrytego pola na stronie
		/// </summary>
		protected override void LoadState() {
			// Restores the criteria boxes from ControlState. These are the same fields that
			// SaveState writes and FindItems reads.
			base.LoadState();
			m_AccLoginNameTB.Text = ControlState.LoginName;
			m_AccFirstNameTB.Text = ControlState.FirstName;
			m_AccSurnameTB.Text = ControlState.Surname;
			m_AccIdentTB.Text = ControlState.Ident;
			m_AccIdentSecondTB.Text = ControlState.IdentSecond;
			m_AccCityTB.Text = ControlState.City;
			m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;
			GridControlExt grid = m_searchPanel.ResultGrid;
			// A null IsSortingAscending leaves the grid's current order unchanged; true becomes
			// "asc" and false becomes "desc". SaveState maps it back, and "ASC" in any letter case
			// counts as ascending.
			grid.SortOrder = !ControlState.IsSortingAscending.HasValue
								? grid.SortOrder
								: ControlState.IsSortingAscending.Value ? "asc" : "desc";
			grid.SortName = ControlState.SortByField;
			// A null or empty stored selection leaves the grid selection untouched.
			if (!String.IsNullOrEmpty(ControlState.GridSelectedItem)) {
				grid.SetSelectedValue(ControlState.GridSelectedItem);
			}
			// Stored paging values are applied only when positive. For example, RecordPerPage 0 or
			// null keeps the grid's own page size, while 25 sets it.
			if (ControlState.RecordPerPage.HasValue) {
				if (ControlState.RecordPerPage.Value > 0) {
					grid.RecordPerPage = ControlState.RecordPerPage;
				}
			}
			if (ControlState.CurrentPageList.HasValue) {
				if (ControlState.CurrentPageList.Value > 0) {
					grid.CurrentPage = ControlState.CurrentPageList;
				}
			}
		}
		/// <summary>
		/// Zapisanie stanu kontrolki w ukrytym polu
		/// </summary>
		protected override void SaveState() {
			// Mirror of LoadState that copies the text boxes and grid settings into ControlState.
			// ZipCode, Street and StreetNo are not written here, so FindItems sends whatever
			// values the state already holds for them.
			base.SaveState();
			ControlState.LoginName = m_AccLoginNameTB.Text;
			ControlState.FirstName = m_AccFirstNameTB.Text;
			ControlState.Surname = m_AccSurnameTB.Text;
			ControlState.Ident = m_AccIdentTB.Text;
			ControlState.IdentSecond = m_AccIdentSecondTB.Text;
			ControlState.City = m_AccCityTB.Text;
			ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
			GridControlExt grid = m_searchPanel.ResultGrid;
			ControlState.RecordPerPage = grid.RecordPerPage;
			ControlState.CurrentPageList = grid.CurrentPage;
			ControlState.SortByField = grid.SortName;
			// A null SortOrder stores null, which LoadState treats as "keep the grid's order".
			ControlState.IsSortingAscending = grid.SortOrder == null
												? null
												: (bool?)grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
			// Only the first selected value is stored; an empty selection stores null.
			ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;
		}
		#endregion


		#region EventHandlers
		/// <summary>
		/// Does nothing unless a row is selected. Otherwise it opens the selected account for
		/// editing with Editable "true".
		/// </summary>
		private void EditButtonClick(object a_sender, EventArgs a_e) {
			if (m_searchPanel.IsRowSelected()) {
				QueryArgNavigation p_navigation = new QueryArgNavigation();
				p_navigation.Key = "UserAccountEdit";
				p_navigation.CommandName = "UserAccountEdit";
				p_navigation.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
				p_navigation.Params.Add("Editable", "true");
				MoveNext(p_navigation);
			}
		}

		private void NewButtonClick(object a_sender, EventArgs a_e) {
			QueryArgNavigation p_navigation = new QueryArgNavigation();
			p_navigation.Key = "UserAccountEdit";
			p_navigation.CommandName = "UserAccountEdit";
			// Sends Id "-1" because no selection is used here; the rest matches the edit
			// navigation.
			p_navigation.Params.Add("Id", "-1");
			p_navigation.Params.Add("Editable", "true");
			MoveNext(p_navigation);
		}


        /// <summary>
        /// Removes the selected account. Success is detected through the RemoveAccountSuccess
        /// domain event, which sets the local removed flag. For example, if the service raises
        /// RemoveAccountError instead, removed stays false, RemoveError shows its message, the
        /// attributes are kept, and the selection is still cleared.
        /// </summary>
        private void RemoveClick(object sender, EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                m_confirm.ElementID = m_RemoveButton.ClientID;
                bool removed = false;
                // The using blocks dispose both registrations when the call ends, so these
                // callbacks apply to this one removal only.
                using (DomainEvents.RemoveAccountError.Register(RemoveError))
                {
                    using (DomainEvents.RemoveAccountSuccess.Register(() => { removed = true; RemoveSuccess(); })) 
                    {
                        // Attributes are removed only after the account was removed, while the
                        // selected ID is still available; clearing the selection afterwards keeps
                        // a deleted row from staying selected.
                        AccService.RmoveUserAccount(Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]));
                        // The removed flag is true here only if the success callback ran during
                        // the service call above.
                        if (removed)
                        {
                            DeleteAttributes();
                        }
                        m_searchPanel.ResultGrid.SelectedValues.Clear();
                    }
                }
            }
        }

		/// <summary>
		/// Reads SelectedValues[0], so it must run before RemoveClick clears the selection. It does
		/// nothing when the loader returns no attribute control.
		/// </summary>
		private void DeleteAttributes() {
			IAttributeControl attrControl = AttributeControlLoader.LoadAttributeControl();
			if(attrControl != null) {
				// The object type is the Guid that AttributeControlConfig returns for the Account
				// domain type, and the object id is the selected account id.
				attrControl.ObjectType = AttributeControlConfig.GetGuid(typeof (Vip.DomainModel.Account.Account));
				attrControl.ObjectId = Convert.ToInt32(m_searchPanel.ResultGrid.SelectedValues[0]);
				attrControl.RemoveAttributes();
			}
		}

		/// <summary>
		/// Same navigation as the edit handler but with Editable "false". The button calling it is
		/// hidden in OnPreRender.
		/// </summary>
		private void ShowButtonClick(object a_sender, EventArgs a_e) {
			if (m_searchPanel.IsRowSelected()) {
				QueryArgNavigation p_navigation = new QueryArgNavigation();
				p_navigation.Key = "UserAccountEdit";
				p_navigation.CommandName = "UserAccountEdit";
				p_navigation.Params.Add("Id", m_searchPanel.ResultGrid.SelectedValues[0]);
				p_navigation.Params.Add("Editable", "false");
				MoveNext(p_navigation);
			}
		}
		#endregion

		#region Search Panel event handlers
		//Deleger szukający user
		private DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending, out int a_allItemCount) {

			// The criteria come from ControlState, while paging and sorting come from the panel's
			// arguments. A ConstraintAccountId of zero or less is sent as null, for example 0
			// gives no account restriction and 15 gives 15. The service fills the total count
			// through the out parameter.
			IEnumerable<UserAccountDT> searchResult = AccService.FindAccounts(
				ControlState.LoginName,
				ControlState.Surname,
				ControlState.FirstName,
				ControlState.Ident,
				ControlState.IdentSecond,
				ControlState.City,
				ControlState.ZipCode,
				ControlState.Street,
				ControlState.StreetNo,
				ConstraintApplications,
				(ConstraintAccountId <= 0? (int?)null: ConstraintAccountId), 
				a_firstIndex, 
				a_maxCount, 
				a_sortedProperty, 
				a_sortAscending, 
				out a_allItemCount);


			// The service converts the result list into the DataTable that the panel binds to the
			// grid.
			return AccService.GetDataTablefromList(searchResult);

		}

		void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e) {
			string message;
			// The && chain stops at the first box that fails, so the message reported is that
			// box's message. When every box passes, message holds the output of the last box
			// checked, the login box.
			e.Cancel = !(m_AccFirstNameTB.Validate(out message)
						&& m_AccSurnameTB.Validate(out message)
						&& m_AccIdentTB.Validate(out message)
						&& m_AccIdentSecondTB.Validate(out message)
						&& m_AccCityTB.Validate(out message)
						&& m_AccLoginNameTB.Validate(out message)
						);

			e.Message = message;
		}
		
		void m_searchPanel_ValidatedCriteria(object sender, EventArgs e) {
			SaveState();
		}
		#endregion

		#region Criteria Box Template
		/// <summary>
		/// Builds a three-row table of label and text box pairs: first name and surname, then the
		/// two idents, then login and city. It assigns the text boxes to Owner's fields.
		/// </summary>
		private class CriteriaBoxTemplate : ITemplate {


			public UserAccountSearch Owner;

			#region ITemplate Members
			public void InstantiateIn(Control container) {

				Table table = new Table();
				table.Width = new Unit(100, UnitType.Percentage);
				table.Style[HtmlTextWriterStyle.TextAlign] = "left";
				table.Width = new Unit(100, UnitType.Percentage);
				table.CellSpacing = 2;
				table.CellPadding = 2;

				#region first row
				TableRow tr;
				TableCell td;

				tr = new TableRow();

				td = new TableCell();
				td.CssClass = Owner.LabelStyle;
				// Only the first row sets cell widths: 15, 35, 15 and 35 percent, which add up to
				// 100. Later rows set no widths.
				td.Width = new Unit(15, UnitType.Percentage);
				Label lbl = new Label();
				lbl.Width = new Unit(100, UnitType.Percentage);
				lbl.Text = Resources.PolishResources.FirstName + ":";
				td.Controls.Add(lbl);
				tr.Cells.Add(td);

				Owner.m_AccFirstNameTB = new TextBoxControlExt();
				Owner.m_AccFirstNameTB.ID = "m_AccFirstNameTB";
				Owner.m_AccFirstNameTB.Width = new Unit(98, UnitType.Percentage);
				// Name, login and city boxes allow 30 characters, and the two ident boxes allow
				// 20.
				Owner.m_AccFirstNameTB.MaxLength = 30;

				td = new TableCell();
				td.CssClass = Owner.TextStyle;
				td.Width = new Unit(35, UnitType.Percentage);
				td.Controls.Add(Owner.m_AccFirstNameTB);
				tr.Cells.Add(td);


				td = new TableCell();
				td.CssClass = Owner.LabelStyle;
				td.Width = new Unit(15, UnitType.Percentage);
				lbl = new Label();
				lbl.Width = new Unit(100, UnitType.Percentage);
				lbl.Text = Resources.PolishResources.Surname + ":";
				td.Controls.Add(lbl);
				tr.Cells.Add(td);

				Owner.m_AccSurnameTB = new TextBoxControlExt();
				Owner.m_AccSurnameTB.ID = "m_AccSurnameTB";
				Owner.m_AccSurnameTB.Width = new Unit(98, UnitType.Percentage);
				Owner.m_AccSurnameTB.MaxLength = 30;

				td = new TableCell();
				td.CssClass = Owner.TextStyle;
				td.Width = new Unit(35, UnitType.Percentage);
				td.Controls.Add(Owner.m_AccSurnameTB);
				tr.Cells.Add(td);

				table.Rows.Add(tr);
				#endregion

				#region second row
				tr = new TableRow();

				td = new TableCell();
				td.CssClass = Owner.LabelStyle;
				lbl = new Label();
				lbl.Width = new Unit(100, UnitType.Percentage);
				lbl.Text = Resources.PolishResources.Ident + ":";
				td.Controls.Add(lbl);
				tr.Cells.Add(td);

				Owner.m_AccIdentTB = new TextBoxControlExt();
				Owner.m_AccIdentTB.ID = "m_AccIdentTB";
				Owner.m_AccIdentTB.Width = new Unit(98, UnitType.Percentage);
				Owner.m_AccIdentTB.MaxLength = 20;

				td = new TableCell();
				td.CssClass = Owner.TextStyle;
				td.Controls.Add(Owner.m_AccIdentTB);
				tr.Cells.Add(td);

				td = new TableCell();
				td.CssClass = Owner.LabelStyle;
				lbl = new Label();
				lbl.Width = new Unit(100, UnitType.Percentage);
				lbl.Text = Resources.PolishResources.IdentSecond + ":";
				td.Controls.Add(lbl);
				tr.Cells.Add(td);

				Owner.m_AccIdentSecondTB = new TextBoxControlExt();
				Owner.m_AccIdentSecondTB.ID = "m_AccIdentSecondTB";
				Owner.m_AccIdentSecondTB.Width = new Unit(98, UnitType.Percentage);
				Owner.m_AccIdentSecondTB.MaxLength = 20;

				td = new TableCell();
				td.CssClass = Owner.TextStyle;
				td.Controls.Add(Owner.m_AccIdentSecondTB);
				tr.Cells.Add(td);

				table.Rows.Add(tr);
				#endregion

				#region third row
				tr = new TableRow();

				td = new TableCell();
				td.CssClass = Owner.LabelStyle;
				lbl = new Label();
				lbl.Width = new Unit(100, UnitType.Percentage);
				lbl.Text = Resources.PolishResources.AccountLoginName + ":";
				td.Controls.Add(lbl);
				tr.Cells.Add(td);

				Owner.m_AccLoginNameTB = new TextBoxControlExt();
				Owner.m_AccLoginNameTB.ID = "m_AccLoginNameTB";
				Owner.m_AccLoginNameTB.Width = new Unit(98, UnitType.Percentage);
				Owner.m_AccLoginNameTB.MaxLength = 30;

				td = new TableCell();
				td.CssClass = Owner.TextStyle;
				td.Controls.Add(Owner.m_AccLoginNameTB);
				tr.Cells.Add(td);

				td = new TableCell();
				td.CssClass = Owner.LabelStyle;
				lbl = new Label();
				lbl.Width = new Unit(100, UnitType.Percentage);
				lbl.Text = Resources.PolishResources.City + ":";
				td.Controls.Add(lbl);
				tr.Cells.Add(td);

				Owner.m_AccCityTB = new TextBoxControlExt();
				Owner.m_AccCityTB.ID = "m_AccCityTB";
				Owner.m_AccCityTB.Width = new Unit(98, UnitType.Percentage);
				Owner.m_AccCityTB.MaxLength = 30;

				td = new TableCell();
				td.CssClass = Owner.TextStyle;
				td.Controls.Add(Owner.m_AccCityTB);
				tr.Cells.Add(td);

				table.Rows.Add(tr);
				#endregion
				container.Controls.Add(table);

			}
			#endregion
		}
		#endregion

		#region General Toolbar Template
		private class GeneralToolbarTemplate : ITemplate {
			public UserAccountSearch Owner;

			#region ITemplate Members

			public void InstantiateIn(Control container) {
				// The only button on the general toolbar. It starts a new account and needs no row
				// selection.
				Owner.m_NewButton = new Button();
				Owner.m_NewButton.ID = "m_NewButton";
				Owner.m_NewButton.TabIndex = 1;
				Owner.m_NewButton.Text = Resources.PolishResources.New;
				Owner.m_NewButton.CssClass = "CSS_Button";
				Owner.m_NewButton.Click += new EventHandler(Owner.NewButtonClick);
				container.Controls.Add(Owner.m_NewButton);
			}
			#endregion
		}
		#endregion

		#region Selected Item Toolbar Template
		private class SelectedItemToolbarTemplate : ITemplate {
			public UserAccountSearch Owner;

			#region ITemplate Members

			public void InstantiateIn(Control container) {
				// Creates the Remove, Edit and Show buttons with the confirmation dialog between
				// them. Each button's click handler is a private method of Owner.
				Owner.m_RemoveButton = new Button();
				Owner.m_RemoveButton.ID = "m_RemoveButton";
				Owner.m_RemoveButton.Text = Resources.PolishResources.Remove;
				Owner.m_RemoveButton.Visible = true;
				Owner.m_RemoveButton.CssClass = Owner.ButtonStyle;
				Owner.m_RemoveButton.Click += new EventHandler(Owner.RemoveClick);
				container.Controls.Add(Owner.m_RemoveButton);

				Owner.m_EditButton = new Button();
				Owner.m_EditButton.ID = "m_EditButton";
				Owner.m_EditButton.Text = Resources.PolishResources.Edit;
				Owner.m_EditButton.Visible = true;
				Owner.m_EditButton.CssClass = Owner.ButtonStyle;
				Owner.m_EditButton.Click += new EventHandler(Owner.EditButtonClick);
				container.Controls.Add(Owner.m_EditButton);



				// potwierdzenie usuwania
				Owner.m_confirm = new DialogBoxControl();
				// The dialog is set to post back and is bound to the remove button later through
				// ElementID.
				Owner.m_confirm.UsePostBack = true;
				Owner.m_confirm.ID = "m_confirm";
				Owner.m_confirm.Visible = true;
				Owner.m_confirm.OKText = Resources.PolishResources.Yes;
				Owner.m_confirm.CancelText = Resources.PolishResources.Cancel;
				Owner.m_confirm.Title = Resources.PolishResources.Confirm;
				Owner.m_confirm.Text = Resources.PolishResources.DeleteAccountConfirm;
				Owner.m_confirm.Type = (Framework.Web.Core.WebControls.eDialogType.CONFIRMATION);
				Owner.m_confirm.BoxHeight = 120;
				Owner.m_confirm.Draggable = false;
				Owner.m_confirm.Resizable = false;
				container.Controls.Add(Owner.m_confirm);

				Owner.m_ShowButton = new Button();
				Owner.m_ShowButton.ID = "m_ShowButton";
				Owner.m_ShowButton.Text = Resources.PolishResources.Show;
				Owner.m_ShowButton.Visible = true;
				Owner.m_ShowButton.CssClass = Owner.ButtonStyle;
				Owner.m_ShowButton.Click += new EventHandler(Owner.ShowButtonClick);
				container.Controls.Add(Owner.m_ShowButton);

			}

			#endregion
		}
		#endregion

	}

	/// <summary>
	/// Pozycja stanu UserAccountSearch
	/// </summary>
	public class UserAccountStateItem : IPersistedState {
		/// <summary>
		/// Liczba rekordów na stronie
		/// </summary>
		public int? RecordPerPage { get; set; }

		/// <summary>
		/// Zaznaczona pozycja
		/// </summary>
		public string GridSelectedItem { get; set; }

		/// <summary>
		/// Identyfikator
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Imie
		/// </summary>
		public string FirstName { get; set; }

		/// <summary>
		/// Numer rejestru
		/// </summary>
		public string Ident { get; set; }

		/// <summary>
		/// Numer ident drugi, Kraj rejestracji
		/// </summary>
		public string IdentSecond { get; set; }

		/// <summary>
		/// Miasto
		/// </summary>
		public string City { get; set; }

		/// <summary>
		/// Ulica
		/// </summary>
		public string Street { get; set; }

		/// <summary>
		/// Numer domu
		/// </summary>
		public string StreetNo { get; set; }

		/// <summary>
		/// Kod pocztowy
		/// </summary>
		public string ZipCode { get; set; }

		/// <summary>
		/// Czy panel z wynikami jest widoczny
		/// </summary>
		public bool ResultPanelVisible { get; set; }

		/// <summary>
		/// Czy edytowalne
		/// </summary>
		public bool Editable { get; set; }

		/// <summary>
		/// Nazwisko
		/// </summary>
		public string Surname { get; set; }

		/// <summary>
		/// Nazwa login uzytkownika
		/// </summary>
		public string LoginName { get; set; }

		/// <summary>
		/// Aktualna strona
		/// </summary>
		public int? CurrentPageList { get; set; }

		/// <summary>
		/// Nazwa pola po którym jest sortowanie
		/// </summary>
		public string SortByField { get; set; }

		/// <summary>
		/// Kierunek sortowania
		/// </summary>
		public bool? IsSortingAscending { get; set; }
	}
}
