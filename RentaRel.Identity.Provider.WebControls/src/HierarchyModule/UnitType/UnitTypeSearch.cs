/*
 * Builds a search screen for unit types: a search panel with name and symbol criteria, a
 * two-column result grid, a New button, and Delete, Show and Edit buttons for the selected row.
 * The panel asks FindItems for each page of results. FindItems reads the criteria from
 * ControlState rather than from the text boxes, and m_searchPanel_ValidatedCriteria refreshes that
 * state by calling SaveState once the criteria pass validation. LoadState and SaveState carry the
 * text boxes and the grid's sort, page, page size and selection through StateItemUnitDic. Show,
 * Edit and New navigate by passing ID and Editable arguments to MoveNext, while Delete calls the
 * unit type service directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Hierarchy.DomainModel;
using Hierarchy.ServiceLayer;
using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration.Expression;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.HierarchyModule.Resources;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.UnitType
{
    using Unit = System.Web.UI.WebControls.Unit;
	public class UnitTypeSearch:ClaimDrivenControl,IControlState<StateItemUnitDic>
	{
		#region Private Members

		/// <summary>
		/// Read through ControlState, which creates it on first use, so code that goes through the
		/// property never sees null.
		/// </summary>
		private StateItemUnitDic m_ControlState;
		/// <summary>
		/// The child controls below are assigned only inside the templates' InstantiateIn methods,
		/// so they stay null until the search panel instantiates those templates.
		/// </summary>
		protected SearchPanel m_searchPanel;
		protected TextBoxControl m_Symbol;
		protected TextBoxControlExt m_Name;
		protected Button m_New;
		protected DialogBoxControl m_confirm;
		protected Button m_Delete;
		protected Button m_Show;
		protected Button m_Edit;

		#endregion Private Members

		#region Events Handlers

		/// <summary>
		/// Does nothing unless a grid row is selected.
		/// </summary>
		private void m_Delete_Click(object sender, EventArgs e)
		{
			if (m_searchPanel.IsRowSelected())
			{
				// The four delegates built in the constructor stay registered on DomainEvents only
				// for this block, so matching events raised during the check or removal add the
				// corresponding message.
				using (DomainEvents.ActionSuccess.Register(this.DeleteSuccess))
				using (DomainEvents.RemoveError.Register(this.DeleteError))
				using (DomainEvents.DeletePublishError.Register(this.DeletePublishedError))
				using (DomainEvents.Error.Register(this.Error))
				{
					// The grid's DataKeyField is "Id", so the first selected value is parsed as a
					// Guid; a value that is not a Guid makes the constructor throw.
					Guid idUnitType = new Guid(this.m_searchPanel.ResultGrid.SelectedValues[0]);

					// When the service reports the type cannot be removed, no removal is
					// attempted.
					if (UnitTypeService.IsValidRemoveUnitType(idUnitType))
					{

						UnitTypeService.RemoveUnitType(idUnitType);

					}
					// Cleared whether or not anything was removed, so a later SaveState stores no
					// selected item.
					this.m_searchPanel.ResultGrid.SelectedValues.Clear();
				}
			}
		}

		/// <summary>
		/// Passes the selected row's key on with Editable set to "true"; Show does the same with
		/// "false".
		/// </summary>
		private void m_Edit_Click(object sender, EventArgs e)
		{
			if (m_searchPanel.IsRowSelected())
			{
				QueryArgNavigation args = new QueryArgNavigation();
				args.Params.Add("ID", m_searchPanel.ResultGrid.SelectedValues[0]);
				args.Params.Add("Editable", "true");
				MoveNext(args);
			}
		}

		private void m_New_Click(object sender, EventArgs e)
		{
			QueryArgNavigation args = new QueryArgNavigation();
			// New differs from Edit's arguments only by sending an empty ID.
			args.Params.Add("ID", "");
			args.Params.Add("Editable", "true");
			MoveNext(args);
		}

		private void m_Show_Click(object sender, EventArgs e)
		{
			if (m_searchPanel.IsRowSelected())
			{
				QueryArgNavigation args = new QueryArgNavigation();
				args.Params.Add("ID", this.m_searchPanel.ResultGrid.SelectedValues[0]);
				args.Params.Add("Editable", "false");
				MoveNext(args);
			}
		}

		#endregion EventsHandlers

		#region Properties

		/// <summary>
		/// Built in the constructor and registered on domain events in m_Delete_Click.
		/// </summary>
		private Action DeleteSuccess;

		private Action DeleteError;

		private Action Error;

		private Action DeletePublishedError;

		/// <summary>
		/// Defaults come from the constructor; LabelStyle and ButtonStyle are copied into the
		/// search panel in CreateChildControls, so changes must be made before that runs.
		/// </summary>
		public string LabelStyle { get; set; }

		public string TextBoxStyle { get; set; }

		public string ButtonStyle { get; set; }

		/// <summary>
		/// Resolved from ObjectBuilder on every access rather than cached.
		/// </summary>
		private static IUnitTypeServices UnitTypeService
		{
			get
			{
				return ObjectBuilder.GetInstance<IUnitTypeServices>();
			}
		}

		/// <summary>
		/// Assigning null is allowed; the next read then creates a fresh, empty state object.
		/// </summary>
		public StateItemUnitDic ControlState
		{
			get
			{
				if (m_ControlState == null)
				{
					m_ControlState = new StateItemUnitDic();
				}
				return m_ControlState;
			}
			set
			{
				m_ControlState = value;
			}
		}

		#endregion Properties

		#region Constructors

		public UnitTypeSearch() : base()
		{
			this.LabelStyle = "CSS_Label";
			this.ButtonStyle = "CSS_Button";
			this.TextBoxStyle = "CSS_TextBox";
			Error = () => this.AddMessage(PolishResources.ErrorOccured, VALIDATOR_TYPE.ERROR);
			DeleteError = () => this.AddMessage(PolishResources.DeleteUnitTypeError, VALIDATOR_TYPE.ERROR);
			DeleteSuccess = () => this.AddMessage(PolishResources.DeleteUnitTypeSuccess, VALIDATOR_TYPE.INFORMATION);
			DeletePublishedError = () => this.AddMessage(PolishResources.DeleteUnitTypePublishedError, VALIDATOR_TYPE.ERROR);
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Clearing first keeps a second call from adding another search panel alongside the first.
		/// </summary>
		protected override void CreateChildControls()
		{
			this.Controls.Clear();
			// Each template gets Owner = this so it can assign the button and text box fields of
			// this control.
			m_searchPanel = new SearchPanel
			{
				ID = "m_searchPanel",
				CriteriaBoxTemplate = new CriteriaBoxTemplate() { Owner = this },
				GeneralToolbarTemplate = new GeneralToolbarTemplate() { Owner = this },
				SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate() { Owner = this },
				SearchErrorDomainEvent = DomainEvents.SearchError,
				FindItemsDelegate = new FindItemsDelegate(FindItems),
				LabelClass = this.LabelStyle,
				ButtonClass = this.ButtonStyle,
			};
			this.m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
			this.m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;
			Controls.Add(m_searchPanel);

			GridControlExt resultGrid = this.m_searchPanel.ResultGrid;
			// The key field supplies the values in SelectedValues that the delete, edit and show
			// handlers read.
			resultGrid.DataKeyField = "Id";
			resultGrid.RecordPerPageOptions = "5, 10";


			
			GridControlColumn column;

			
			column = new GridControlColumn();
			column.Sortable = true;
			column.Width = 630;
			column.DataField = "Name";
			column.HeaderText = PolishResources.UnitTypeName;
			resultGrid.Columns.Add(column);
			// The grid sorts by Name unless a saved sort is restored in LoadState.
			resultGrid.DefaultSortColumn = column.DataField;


			column = new GridControlColumn();
			column.Sortable = true;
			column.Width = 200;
			column.DataField = "Symbol";
			column.HeaderText = PolishResources.Symbol;
			resultGrid.Columns.Add(column);

			base.CreateChildControls();
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);

			// Binding happens here, after the templates have created m_confirm, m_New and
			// m_Delete.
			this.BindData();
			// Hidden on every render, overriding Visible = true from its template.
			this.m_Show.Visible = false;
		}

		protected override void LoadState()
		{
			base.LoadState();

			m_Name.Text = ControlState.Name;
			m_Symbol.Text = ControlState.Symbol;

			m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;


			GridControlExt grid = this.m_searchPanel.ResultGrid;
			// A saved true gives "asc" and false gives "desc"; null leaves the grid's current
			// order.
			grid.SortOrder = ControlState.IsSortingAscending.HasValue ? ControlState.IsSortingAscending.Value ? "asc" : "desc" : grid.SortOrder;
			// Assigned even when the saved field is null.
			grid.SortName = ControlState.SortByField;
			if (!string.IsNullOrEmpty(ControlState.GridSelectedItem))
			{
				grid.SetSelectedValue(ControlState.GridSelectedItem);
			}
			// Only a positive saved page size is applied; null or zero keeps the grid's own value.
			// CurrentPage below follows the same rule.
			if (ControlState.RecordPerPage.HasValue)
			{
				if (ControlState.RecordPerPage.Value > 0)
				{
					grid.RecordPerPage = ControlState.RecordPerPage;
				}
			}
			if (ControlState.CurrentPage.HasValue)
			{
				if (ControlState.CurrentPage.Value > 0)
				{
					grid.CurrentPage = ControlState.CurrentPage;
				}
			}
		}

		protected override void SaveState()
		{
			base.SaveState();

			ControlState.Name = m_Name.Text;
			ControlState.Symbol = m_Symbol.Text;

			ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

			GridControlExt grid = this.m_searchPanel.ResultGrid;

			ControlState.SortByField = grid.SortName;
			// Compared case-insensitively, so "ASC" gives true, "desc" or any other text gives
			// false, and null stays null.
			ControlState.IsSortingAscending = grid.SortOrder == null ? (bool?)null : grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);
			ControlState.RecordPerPage = grid.RecordPerPage;
			// Only the first selected key is kept, or null when nothing is selected.
			ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;
			ControlState.CurrentPage = grid.CurrentPage;
		}

		private void BindData()
		{
			// Attaches the confirmation dialog to the Delete button's client id.
			this.m_confirm.ElementID = this.m_Delete.ClientID;

			string[] viewClaims = new[] { "VIP_HUNT_EDT", "VIP_HUNT_LCL_EDT" };

			// New and Delete have their Visible property driven by the claims expression built
			// from these two claim names.
			ClaimDrivenModifier.AddControlToModify(this.m_New.ClientID, "Visible", new ClaimsDrivenModifierExpression(viewClaims, ExpressionType.ClaimValue));
			ClaimDrivenModifier.AddControlToModify(this.m_Delete.ClientID, "Visible", new ClaimsDrivenModifierExpression(viewClaims, ExpressionType.ClaimValue));
		}

		/// <summary>
		/// Paging and sorting arguments from the panel are passed through unchanged, with null in
		/// the third slot; the service sets allItemCount and its results are converted into the
		/// DataTable the grid binds to.
		/// </summary>
		private DataTable FindItems(int? firstIndex, int? maxCount, string sortedProperty, bool? sortAscending, out int allItemCount)
		{
			IEnumerable<UnitTypeDT> unitTypes = UnitTypeService.GetUnitTypesByParameters(ControlState.Name,ControlState.Symbol, null, firstIndex, maxCount, sortedProperty, sortAscending, out allItemCount);

			return UnitTypeService.GetDataTableUnitTypes(unitTypes);
		}

		private void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
		{
			string errorMessage;

			// Only the name box is validated; the search is cancelled and the validator's message
			// passed back when it fails.
			e.Cancel = !this.m_Name.Validate(out errorMessage);
			e.Message = errorMessage;
		}

		private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
		{
			// Copies the validated criteria into ControlState, where FindItems reads them.
			SaveState();
		}

		#endregion Methods

		#region Templates

		/// <summary>
		/// Owner must be set before InstantiateIn runs, since every step writes through it.
		/// </summary>
		class CriteriaBoxTemplate : ITemplate
		{
			public UnitTypeSearch Owner;

			public void InstantiateIn(Control container)
			{
				Table searchTable = new Table
				{
					ID = "searchTable",
					Width = new Unit(100, System.Web.UI.WebControls.UnitType.Percentage),
				};

				// row
				TableRow row = new TableRow();

				// <td> widget
				TableCell cell = new TableCell();
				// The four cells take 15, 35, 15 and 35 percent, filling the full table width.
				cell.Width = new Unit(15, System.Web.UI.WebControls.UnitType.Percentage);
				cell.CssClass = "CSS_Label";
				cell.Text = PolishResources.UnitTypeName + ": ";
				row.Cells.Add(cell);

				Owner.m_Name = new TextBoxControlExt();
				this.Owner.m_Name.ID = "m_Name";
				this.Owner.m_Name.Visible = true;
				this.Owner.m_Name.Width = new Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
				// Name input is limited to 50 characters and symbol input (below) to 8.
				this.Owner.m_Name.MaxLength = 50;

				cell = new TableCell();
				cell.Width = new Unit(35, System.Web.UI.WebControls.UnitType.Percentage);
				cell.CssClass = "CSS_Label";
				cell.Controls.Add(this.Owner.m_Name);
				row.Cells.Add(cell);

				// <td> widget
				cell = new TableCell();
				cell.Width = new Unit(15, System.Web.UI.WebControls.UnitType.Percentage);
				cell.CssClass = "CSS_Label";
				cell.Text = PolishResources.Symbol + ": ";
				row.Cells.Add(cell);

				Owner.m_Symbol = new TextBoxControl();
				this.Owner.m_Symbol.ID = "m_Symbol";
				this.Owner.m_Symbol.Visible = true;
				this.Owner.m_Symbol.Width = new Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
				this.Owner.m_Symbol.MaxLength = 8;

				cell = new TableCell();
				cell.Width = new Unit(35, System.Web.UI.WebControls.UnitType.Percentage);
				cell.CssClass = "CSS_Label";
				cell.Controls.Add(this.Owner.m_Symbol);
				row.Cells.Add(cell);

				searchTable.Rows.Add(row);

				container.Controls.Add(searchTable);
			}
		}

		private class GeneralToolbarTemplate : ITemplate
		{
			public UnitTypeSearch Owner;

			public void InstantiateIn(Control container)
			{
				this.Owner.m_New = new Button();
				this.Owner.m_New.ID = "m_New";
				this.Owner.m_New.Text = PolishResources.NewType;
				this.Owner.m_New.CssClass = "CSS_ButtonWide";
				this.Owner.m_New.Click += this.Owner.m_New_Click;
				container.Controls.Add(this.Owner.m_New);
			}
		}

		private class SelectedItemToolbarTemplate : ITemplate
		{
			public UnitTypeSearch Owner;

			public void InstantiateIn(Control container)
			{
				this.Owner.m_confirm = new DialogBoxControl();
				// With UsePostBack on, confirming the dialog posts back.
				this.Owner.m_confirm.UsePostBack = true;
				Owner.m_confirm.ID = "m_confirm";
				Owner.m_confirm.Visible = true;
				Owner.m_confirm.OKText = PolishResources.Yes;
				Owner.m_confirm.CancelText = PolishResources.Cancel;
				Owner.m_confirm.Title = PolishResources.Confirm;
				Owner.m_confirm.Text = PolishResources.DeleteUnitTypeConfirm;
				Owner.m_confirm.Type = eDialogType.CONFIRM;
				Owner.m_confirm.BoxHeight = 120;
				Owner.m_confirm.Draggable = false;
				Owner.m_confirm.Resizable = false;
				container.Controls.Add(Owner.m_confirm);

				// Delete's Click goes to m_Delete_Click on the owner.
				this.Owner.m_Delete = new Button();
				this.Owner.m_Delete.ID = "m_Delete";
				this.Owner.m_Delete.Text = PolishResources.Delete;
				this.Owner.m_Delete.Visible = true;
				this.Owner.m_Delete.Click += this.Owner.m_Delete_Click;
				container.Controls.Add(this.Owner.m_Delete);


				this.Owner.m_Show = new Button();
				this.Owner.m_Show.ID = "m_Show";
				this.Owner.m_Show.Text = PolishResources.Show;
				this.Owner.m_Show.Visible = true;
				this.Owner.m_Show.Click += this.Owner.m_Show_Click;
				container.Controls.Add(this.Owner.m_Show);

				// Unlike Delete and Show, Edit's visibility is not set explicitly here or in
				// OnPreRender.
				this.Owner.m_Edit = new Button();
				this.Owner.m_Edit.ID = "m_Edit";
				this.Owner.m_Edit.Text = PolishResources.Edit;
				this.Owner.m_Edit.Click += this.Owner.m_Edit_Click;
				container.Controls.Add(Owner.m_Edit);
			}
		}

		#endregion Templates
	}
}
