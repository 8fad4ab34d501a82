/*
 * Search control that lists applications by name and sends the chosen one to the AppsRoles step.
 * CreateChildControls builds a SearchPanel whose criteria template creates the name text box and
 * whose toolbar template creates the Show and Edit buttons, each stored back on this control
 * through Owner. When the criteria pass validation, the ValidatedCriteria handler saves state, and
 * FindItems searches with the name held in ControlState rather than the text box, limited to
 * ConstraintApplications. LoadState and SaveState carry the name, the result panel visibility and
 * the grid's sort, paging and selection through AppStateItem.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

using Vip.DomainModel.Events;
using RentaRel.Framework;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;
using RentaRel.Identity.Provider.WebControls.Role.Resources;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Identity.Provider.WebControls.ClaimsConfiguration;

using Role.ServiceLayer;
using Role.ServiceLayer.Interfaces;


namespace RentaRel.Identity.Provider.WebControls.Role.Application
{
	/// <summary>
	/// Summary description for AppSearch.
	/// </summary>
	public class AppSearch : ClaimDrivenControl, IControlState<AppStateItem>
	{
		#region CSS
			public string LabelStyle { get; set; }
			public string TextBoxStyle { get; set; }
			public string ButtonStyle { get; set; }
		#endregion

		#region ServiceLayer
		/// <summary>
		/// Resolved from ObjectBuilder on every access; nothing is cached here.
		/// </summary>
		private static IAppServices AppServices
		{
			get 
			{
				return ObjectBuilder.GetInstance<IAppServices>();
			}
		}
		#endregion

		#region Controll State
		public AppStateItem ControlState
		{
			get
			{
				// Created lazily, so a fresh state shows the result panel by default; a state
				// assigned through the setter is used as is.
				if( m_ControlState == null )
				{
					m_ControlState = new AppStateItem();
					m_ControlState.ResultPanelVisible = true;
				}
				return m_ControlState;
			}
			set { m_ControlState = value; }
		}
		private AppStateItem m_ControlState = null;
		#endregion

		public AppSearch()
		{
			LabelStyle = "CSS_Label";
			ButtonStyle = "CSS_Button";
			TextBoxStyle = "CSS_TextBox";
		}

		protected override void CreateChildControls()
		{
			// Clearing first keeps a repeated call from adding a second search panel.
			Controls.Clear();

			base.CreateChildControls ();
			
			m_searchPanel = new SearchPanel();
			m_searchPanel.ID = "m_searchPanel";
			m_searchPanel.CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this };
			m_searchPanel.SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this };
			
			m_searchPanel.SearchErrorDomainEvent =      DomainEvents.SearchError;
			m_searchPanel.FindItemsDelegate = new FindItemsDelegate(FindItems);

			m_searchPanel.LabelClass = this.LabelStyle;
			m_searchPanel.ButtonClass = this.ButtonStyle;
			
			m_searchPanel.ValidatingCriteria += new EventHandler<ValidatingCriteriaEventArgs>(m_searchPanel_ValidatingCriteria);
			m_searchPanel.ValidatedCriteria += new EventHandler<EventArgs>(m_searchPanel_ValidatedCriteria);

			Controls.Add( m_searchPanel );

			GridControlExt resultGrid = m_searchPanel.ResultGrid;
			// Grid rows are keyed by application Id, so SelectedValues, read by the Show and Edit
			// handlers, hold the Ids that go into the navigation arguments.
			resultGrid.DataKeyField = "Id";

			GridControlColumn resultGridColumn = new GridControlColumn();
			resultGridColumn.Width = 600;
			resultGridColumn.Sortable = true;
			resultGridColumn.DataField = "Name";
			resultGridColumn.HeaderText = RentaRel.Identity.Provider.WebControls.Role.Resources.PolishResources.ApplicationName;
			resultGrid.Columns.Add( resultGridColumn );
			// Rows sort by application name unless LoadState restores another sort column.
			resultGrid.DefaultSortColumn = resultGridColumn.DataField;


			resultGridColumn = new GridControlColumn();
			resultGridColumn.Width = 230;
			resultGridColumn.Sortable = true;
			resultGridColumn.DataField = "Published";
			resultGridColumn.HeaderText = RentaRel.Identity.Provider.WebControls.Role.Resources.PolishResources.ApplicationActive;
			resultGrid.Columns.Add( resultGridColumn );
		}

		protected override void OnInit(EventArgs a_e)
		{
			base.OnInit (a_e);

			// The toolbar template must already have assigned these buttons; until it does, both
			// fields are null.
			m_ShowButton.Click += new EventHandler(ShowButtonClick);
			m_EditButton.Click += new EventHandler(EditButtonClick);
		}

		protected override void OnPreRender(EventArgs a_e)
		{
			base.OnPreRender (a_e);

			// Hidden on every render, so only the Edit button is visible, though the Show click
			// handler stays attached.
			m_ShowButton.Visible = false;
		}

		protected override void LoadState()
		{
			base.LoadState ();

			// The templates create the text box and the grid read below, so the child controls
			// must exist first.
			this.EnsureChildControls();

			m_AppNameTB.Text = ControlState.Name;
			m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;
			
			//GridControl state
			GridControlExt resultGrid = m_searchPanel.ResultGrid;
			// true maps to "asc" and false to "desc"; no saved value keeps the grid's current
			// order.
			resultGrid.SortOrder = ControlState.IsSortingAscending.HasValue ?
										 ControlState.IsSortingAscending.Value ?
												 "asc" :
												 "desc"
												: resultGrid.SortOrder;
			resultGrid.SortName = ControlState.SortByField;

			if(!string.IsNullOrEmpty( ControlState.GridSelectedItem ))
			{
				resultGrid.SetSelectedValue( ControlState.GridSelectedItem );
			}
			// Paging values are applied only when positive; null or 0 leaves the grid's own
			// setting.
			if(ControlState.RecordPerPage.HasValue)
			{
				if(ControlState.RecordPerPage.Value > 0)
				{
					resultGrid.RecordPerPage = ControlState.RecordPerPage;
				}
			}

			if(ControlState.CurrentPageList.HasValue)
			{
				if(ControlState.CurrentPageList.Value > 0)
				{
					resultGrid.CurrentPage = ControlState.CurrentPageList;
				}
			}
		}
		protected override void SaveState()
		{
			base.SaveState ();

			this.EnsureChildControls();

			ControlState.Name = m_AppNameTB.Text;
			ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;
			
			GridControlExt resultGrid = m_searchPanel.ResultGrid;
			ControlState.SortByField = resultGrid.SortName;
			// Compared case-insensitively: "ASC" saves true, "desc" or any other text saves false,
			// and a null order saves null so that LoadState keeps the grid default.
			ControlState.IsSortingAscending = resultGrid.SortOrder == null ? (bool?)null
																			: resultGrid.SortOrder.Equals( "asc", StringComparison.OrdinalIgnoreCase );
			ControlState.RecordPerPage = resultGrid.RecordPerPage;
			// Only the first selected key is kept; with nothing selected the saved item is null,
			// and LoadState then skips restoring a selection.
			ControlState.GridSelectedItem = resultGrid.SelectedValues.Count > 0 ? resultGrid.SelectedValues[0] : null;


			ControlState.CurrentPageList = resultGrid.CurrentPage;
		}

		#region ChangeColumnText
		/// <summary>
		/// Rewrites the Published column in place as the localized Yes or No text, and does nothing
		/// when the table has no such column.
		/// </summary>
		private static void ChangeColumnText( DataTable a_dt )
		{
			if( a_dt.Columns["Published"] != null )
			{
				foreach( DataRow row in a_dt.Rows )
				{
					bool state;
					// Example: "True" becomes Yes and "False" becomes No; an empty or other
					// unparsable value falls to the else branch and becomes No.
					if( bool.TryParse( row["Published"] != null ? row["Published"].ToString() : "", out state ) )
					{
						row["Published"] = state ? PolishResources.Yes : PolishResources.No;
					}
					else
					{
						row["Published"] = PolishResources.No;
					}
				}
			}
		}
		#endregion

		#region ShowButtonClick
		private void ShowButtonClick( object sender, System.EventArgs e )
		{
			// With no row selected the click does nothing.
			if( m_searchPanel.IsRowSelected() )
			{
				QueryArgNavigation arg = new QueryArgNavigation();
				arg.Key = "AppsRoles";
				arg.CommandName = "AppsRoles";
				arg.Params.Add( "Id", m_searchPanel.ResultGrid.SelectedValues[0] );
				// Show opens AppsRoles read-only; EditButtonClick builds the same argument with
				// Editable set to true.
				arg.Params.Add( "Editable", "false" );
				MoveNext( arg );

			}
		}
		#endregion

		#region EditButtonClick
		private void EditButtonClick( object sender, System.EventArgs e )
		{
			if( m_searchPanel.IsRowSelected() )
			{
				QueryArgNavigation arg = new QueryArgNavigation();
				arg.Key = "AppsRoles";
				arg.CommandName = "AppsRoles";
				arg.Params.Add( "Id", m_searchPanel.ResultGrid.SelectedValues[0] );
				arg.Params.Add( "Editable", "true" );
				MoveNext( arg );
			}
		}
		#endregion
		#region FindItems
		private DataTable FindItems( int? a_firstIndex,
									 int? a_maxCount,
									 string a_sortedProperty,
									 bool? a_sortAscending,
									 out int a_allItemCount )
		{
			// Paging and sorting come from the search panel, and the name comes from ControlState,
			// which ValidatedCriteria fills from the text box. The total count is returned through
			// a_allItemCount.
			var apps = AppServices.Find( ControlState.Name,
										 null,
										 this.ConstraintApplications,
										 a_firstIndex,
										 a_maxCount,
										 a_sortedProperty,
										 a_sortAscending,
										 out a_allItemCount );

			DataTable result = AppServices.ConvertListToDataTable( apps );
			ChangeColumnText( result );
			return result;
		}

		#endregion

		#region Events handles for SearchPanel control
		private void m_searchPanel_ValidatingCriteria(object sender, RentaRel.Identity.Provider.WebControls.Common.ValidatingCriteriaEventArgs e)
		{
			string message = null;
			// A failed text box validation cancels the search and hands its message to the panel.
			e.Cancel = !m_AppNameTB.Validate(out message);
			e.Message = message;
		}
		private void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
		{
			// Copies the validated text into ControlState.Name, the value FindItems searches with.
			SaveState();
		}
		#endregion

		#region CriteriaBoxTemplate
		/// <summary>
		/// Builds a one-row table with the name label and text box; the text box is created on
		/// Owner so the state methods and validation can reach it.
		/// </summary>
		private class CriteriaBoxTemplate : ITemplate
		{
			public AppSearch Owner;
			public void InstantiateIn(Control container)
			{
				// main table
				Table tb = new Table();
				tb.Width = new Unit( 100.0, UnitType.Percentage );
				tb.Style[ HtmlTextWriterStyle.TextAlign ] = "left";
				tb.Width = new Unit( 100, UnitType.Percentage );
				tb.CellSpacing = 2;
				tb.CellPadding = 2;

				TableRow row = new TableRow();
				TableCell tc = new TableCell();
				tc.CssClass = Owner.LabelStyle;
				tc.Width = new Unit( 15, UnitType.Percentage );

				Label applicationLabel = new Label();
				applicationLabel.Width = new Unit( 100.0, UnitType.Percentage );
				applicationLabel.Text = RentaRel.Identity.Provider.WebControls.Role.Resources.PolishResources.ApplicationName + ":";
				
				tc.Controls.Add( applicationLabel );
				row.Cells.Add( tc );

				Owner.m_AppNameTB = new TextBoxControlExt();
				Owner.m_AppNameTB.ID = "m_AppNameTB";
				Owner.m_AppNameTB.Width = new Unit( 100.0, UnitType.Percentage );
				Owner.m_AppNameTB.CssClass = Owner.TextBoxStyle;
				// Search names are limited to 30 characters.
				Owner.m_AppNameTB.MaxLength = 30;

				tc = new TableCell();
				tc.CssClass = Owner.LabelStyle;
				tc.Width = new Unit( 35, UnitType.Percentage );
				tc.Controls.Add( Owner.m_AppNameTB );
				row.Cells.Add( tc );
				
				tb.Rows.Add( row );

				container.Controls.Add( tb );
			}
		}
		#endregion
		#region SelectedItemToolbarTemplate
		/// <summary>
		/// Creates the Show and Edit buttons on Owner, where OnInit attaches their click handlers.
		/// </summary>
		private class SelectedItemToolbarTemplate : ITemplate
		{
			public AppSearch Owner;
			public void InstantiateIn(Control container)
			{
				Owner.m_ShowButton = new Button();
				Owner.m_ShowButton.ID = "m_showButton";
				Owner.m_ShowButton.Text = RentaRel.Identity.Provider.WebControls.Role.Resources.PolishResources.Show;
				Owner.m_ShowButton.CssClass = Owner.ButtonStyle;
				container.Controls.Add( Owner.m_ShowButton );
				
				Owner.m_EditButton = new Button();
				Owner.m_EditButton.ID = "m_editButton";
				Owner.m_EditButton.Text = RentaRel.Identity.Provider.WebControls.Role.Resources.PolishResources.Edit;
				Owner.m_EditButton.CssClass = Owner.ButtonStyle;
				container.Controls.Add( Owner.m_EditButton );
			}
		}
		#endregion
		#region Controls

		#region m_searchPanel
		/// <summary>
		/// Set in CreateChildControls; the other three control fields are assigned by the
		/// templates' InstantiateIn.
		/// </summary>
		protected SearchPanel m_searchPanel = null;
		#endregion
		#region m_AppNameTB
		protected TextBoxControlExt m_AppNameTB = null;
		#endregion
		#region m_ShowButton
		protected Button m_ShowButton = null;
		#endregion
		#region m_EditButton
		protected Button m_EditButton = null; 
		#endregion
		#endregion
	}
}
