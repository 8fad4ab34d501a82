/*
 * Builds a search screen as a composite control. An optional search area, made of a criteria
 * template, a general toolbar template and a search button, sits above a result panel holding a
 * paged grid and an optional selected-item toolbar. The grid pulls each page through
 * FindItemsDelegate, and a separate count-only call decides whether the panel is shown or replaced
 * by a warning. Clicking search resets selection and paging, then raises ValidatingCriteria and,
 * unless it is cancelled, ValidatedCriteria. A session flag carries the request to auto-select the
 * first grid row into the next request.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common.Resources;
using RentaRel.Identity.Provider.ServiceLayer;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	[Designer(@"System.Web.UI.Design.WebControls.CompositeControlDesigner, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[ToolboxData(@"<{0}:SearchPanel runat=""server""><CriteriaBoxTemplate></CriteriaBoxTemplate></{0}:SearchPanel>")]
	[PersistChildren(false)]
	[ParseChildren(true)]
	[Bindable(false)]
	public class SearchPanel : CompositeControl
	{
		private const string DefaultLabelClass = "CSS_Label";
		private const string DefaultButtonClass = "CSS_Button";
		/// <summary>
		/// Registered with SearchErrorDomainEvent around each FindItemsDelegate call; when it runs,
		/// it reports a generic error message through AddMessage.
		/// </summary>
		readonly System.Action ErrorAction;

		Panel m_searchPanel;
		Button m_searchButton;
		Panel m_resultPanel;
		GridControlExt m_resultGrid;

		ITemplate m_criteriaBoxTemplate;
		ITemplate m_generalToolbarTemplate;
		ITemplate m_selectedItemToolbarTemplate;

		SearchPanelContainer m_criteriaBoxContainer;
		SearchPanelContainer m_generalToolbarContainer;
		SearchPanelContainer m_selectedItemToolbarContainer;

		/// <summary>
		/// This is a fixed session key, so the auto-select flag is shared by every SearchPanel in
		/// the same session and outlives a single request.
		/// </summary>
		private const string NeedsToSelectFirstRowSessionKey = "NeedsToSelectFirstRow";
		/// <summary>
		/// Format string that takes the grid's client ID; the jQuery code clicks the first table
		/// row whose id starts with "row" inside the grid, selecting it on the client.
		/// </summary>
		const string AutoselectFirstRowJavaScript = @"$(""tr[id^='row']:first"",$(""#{0}"")).click();";

		/// <summary>
		/// Cached ancestor MessageControl. m_findMessageControl drops to false after the first
		/// lookup, so the parent chain is walked at most once, even when no ancestor is found.
		/// </summary>
		MessageControl m_ancestorMessageControl;
		bool m_findMessageControl = true;

		public SearchPanel()
		{
			ErrorAction = () =>
			{
				AddMessage(PolishResources.ErrorOccuredMsg, Framework.Web.WebControls.VALIDATOR_TYPE.ERROR);
			};
			LabelClass = DefaultLabelClass;
			ButtonClass = DefaultButtonClass;
		}

		/// <summary>
		/// EnsureChildControls makes the grid available even when it is read before
		/// CreateChildControls would normally run, as in OnLoad.
		/// </summary>
		[Browsable(false)]
		public GridControlExt ResultGrid
		{
			get
			{
				EnsureChildControls();
				return m_resultGrid;
			}
		}

		// Stores and loads criteria box template
		[Browsable(false),
		TemplateContainer(typeof(SearchPanelContainer)),
		PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ITemplate CriteriaBoxTemplate
		{
			get
			{
				return m_criteriaBoxTemplate;
			}
			set
			{
				if (value != m_criteriaBoxTemplate)
				{
					m_criteriaBoxTemplate = value;
					// Marking children as not created makes the next EnsureChildControls rebuild
					// the tree with the new template. Assigning the same instance again changes
					// nothing; the two other template setters work the same way.
					ChildControlsCreated = false;
				}
			}
		}

		// Stores and loads toolbar template.
		[Browsable(false),
		TemplateContainer(typeof(SearchPanelContainer)),
		PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ITemplate GeneralToolbarTemplate
		{
			get
			{
				return m_generalToolbarTemplate;
			}
			set
			{
				if (value != m_generalToolbarTemplate)
				{
					m_generalToolbarTemplate = value;
					ChildControlsCreated = false;
				}
			}
		}

		// Stores and loads toolbar template.
		[Browsable(false),
		TemplateContainer(typeof(SearchPanelContainer)),
		PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ITemplate SelectedItemToolbarTemplate
		{
			get
			{
				return m_selectedItemToolbarTemplate;
			}
			set
			{
				if (value != m_selectedItemToolbarTemplate)
				{
					m_selectedItemToolbarTemplate = value;
					ChildControlsCreated = false;
				}
			}
		}

		/// <summary>
		/// Both accessors force child creation first, because m_resultPanel only exists after
		/// CreateChildControls.
		/// </summary>
		[Category("Appearance")]
		public bool ResultPanelVisible
		{
			get
			{
				EnsureChildControls();
				return m_resultPanel.Visible;
			}
			set
			{
				EnsureChildControls();
				m_resultPanel.Visible = value;
			}
		}

		/// <summary>
		/// When true, HideResultPanelForResults does nothing: it runs no count query, changes no
		/// visibility and adds no no-results warning.
		/// </summary>
		public bool KeepEmptyResultPanelVisible { get; set; }

		[Category("Appearance"), DefaultValue(DefaultLabelClass)]
		public string LabelClass { get; set; }

		[Category("Appearance"), DefaultValue(DefaultButtonClass)]
		public string ButtonClass { get; set; }

		/// <summary>
		/// Returns true when the grid holds at least one selected value; otherwise it adds a
		/// warning and returns false, so callers only need to check the result.
		/// </summary>
		public bool IsRowSelected()
		{
			if (ResultGrid.SelectedValues.Count > 0)
			{
				return true;
			}
			AddMessage(PolishResources.RowNotSelected, Framework.Web.WebControls.VALIDATOR_TYPE.WARNING);
			return false;
		}

		/// <summary>
		/// Rebuilds the tree from scratch: it clears controls and nulls the search fields so
		/// containers from an earlier build are not reused. The search row is added only if a
		/// criteria or general toolbar template is set; the result row is always added.
		/// </summary>
		protected override void CreateChildControls()
		{
			Controls.Clear();

			m_searchPanel = null;
			m_criteriaBoxContainer = null;
			m_generalToolbarContainer = null;
			m_selectedItemToolbarContainer = null;

			Table table = new Table();
			table.Width = Unit.Percentage(100);
			table.CellSpacing = 2;
			table.CellPadding = 2;
			table.Style[HtmlTextWriterStyle.TextAlign] = "left";

			if (CriteriaBoxTemplate != null || GeneralToolbarTemplate != null)
			{
				CreateSearchPanel();

				var tableRow = new TableRow();

				var tableCell = new TableCell();
				tableCell.Width = Unit.Percentage(100);
				tableCell.HorizontalAlign = HorizontalAlign.Right;
				tableCell.Controls.Add(m_searchPanel);

				tableRow.Cells.Add(tableCell);
				table.Rows.Add(tableRow);
			}

			CreateResultPanel();

			var tableRow2 = new TableRow();

			var tableCell2 = new TableCell();
			tableCell2.Width = Unit.Percentage(100);
			tableCell2.HorizontalAlign = HorizontalAlign.Right;
			tableCell2.Controls.Add(m_resultPanel);

			tableRow2.Cells.Add(tableCell2);
			table.Rows.Add(tableRow2);

			Controls.Add(table);
		}

		/// <summary>
		/// Places the criteria container first, then a right-floated div holding the general
		/// toolbar followed by the search button. The button is created only with a criteria
		/// template, and RegisterEnterPressedEvent checks the same condition before it uses the
		/// button.
		/// </summary>
		void CreateSearchPanel()
		{
			m_searchPanel = new Panel();
			m_searchPanel.ID = "m_searchPanel";
			m_searchPanel.Width = Unit.Percentage(100);
			m_searchPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";
			m_searchPanel.Style[HtmlTextWriterStyle.OverflowY] = "auto";

			if (CriteriaBoxTemplate != null)
			{
				m_criteriaBoxContainer = new SearchPanelContainer();
				m_criteriaBoxContainer.ID = "m_criteriaTemplateContainer";
				m_criteriaBoxContainer.Width = Unit.Percentage(100);
				CriteriaBoxTemplate.InstantiateIn(m_criteriaBoxContainer);

				m_searchPanel.Controls.Add(m_criteriaBoxContainer);
			}

			HtmlGenericControl div = new HtmlGenericControl("div");
			div.Style[HtmlTextWriterStyle.Padding] = "2px;4px;4px;4px";
			div.Style["float"] = "right";
			m_searchPanel.Controls.Add(div);

			if (GeneralToolbarTemplate != null)
			{
				m_generalToolbarContainer = new SearchPanelContainer();
				m_generalToolbarContainer.ID = "m_toolbarContainer";
				GeneralToolbarTemplate.InstantiateIn(m_generalToolbarContainer);

				div.Controls.Add(m_generalToolbarContainer);
			}

			if (CriteriaBoxTemplate != null)
			{
				m_searchButton = new Button();
				m_searchButton.ID = "m_searchButton";
				m_searchButton.Text = PolishResources.Search;
				m_searchButton.CssClass = ButtonClass;
				m_searchButton.Style[HtmlTextWriterStyle.VerticalAlign] = "top";
				m_searchButton.Click += m_searchButton_Click;

				div.Controls.Add(m_searchButton);
			}
		}

		/// <summary>
		/// The grid gets page sizes of 5, 10 or 15 (10 by default) and single selection, and its
		/// refresh callback is wired to m_resultGrid_RefreshExt. The selected-item toolbar row is
		/// added under the grid only when its template is set.
		/// </summary>
		void CreateResultPanel()
		{
			m_resultPanel = new Panel();
			m_resultPanel.ID = "m_resultPanel";
			m_resultPanel.Width = Unit.Percentage(100);
			m_resultPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";

			var resultsTable = new Table();
			resultsTable.Width = Unit.Percentage(100);
			resultsTable.CellSpacing = 2;
			resultsTable.CellPadding = 2;
			resultsTable.Style[HtmlTextWriterStyle.TextAlign] = "left";

			TableRow tableRow = new TableRow();

			TableCell tableCell = new TableCell();
			tableCell.Width = Unit.Percentage(100);

			m_resultGrid = new GridControlExt();
			m_resultGrid.ID = "m_resultGrid";
			m_resultGrid.Width = new Unit(100, UnitType.Percentage);
			m_resultGrid.Resizable = false;
			m_resultGrid.RecordPerPageOptions = "5, 10, 15";
			m_resultGrid.Multiselect = false;
			m_resultGrid.AutoHeight = true;
			m_resultGrid.RecordPerPage = 10;
			m_resultGrid.ShowToggleBtn = false;
			m_resultGrid.RefreshExt = m_resultGrid_RefreshExt;

			tableCell.Controls.Add(m_resultGrid);

			tableRow.Cells.Add(tableCell);
			resultsTable.Rows.Add(tableRow);

			if (SelectedItemToolbarTemplate != null)
			{
				m_selectedItemToolbarContainer = new SearchPanelContainer();
				m_selectedItemToolbarContainer.ID = "m_selectedItemToolbarContainer";
				SelectedItemToolbarTemplate.InstantiateIn(m_selectedItemToolbarContainer);

				tableRow = new TableRow();
				tableCell = new TableCell();

				tableCell.Width = Unit.Percentage(100);
				tableCell.HorizontalAlign = HorizontalAlign.Right;
				tableCell.Controls.Add(m_selectedItemToolbarContainer);

				tableRow.Cells.Add(tableCell);
				resultsTable.Rows.Add(tableRow);
			}

			m_resultPanel.Controls.Add(resultsTable);
		}

		/// <summary>
		/// Messages kept locally by AddMessage are used only when there is neither an ancestor
		/// MessageControl nor a BasePage. They are written after the normal content as bold red
		/// spans with HTML-encoded text.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			base.RenderContents(writer);
			if (m_errorMessages != null)
			{
				foreach (string message in m_errorMessages)
				{
					writer.AddStyleAttribute(HtmlTextWriterStyle.Color, "red");
					writer.AddStyleAttribute(HtmlTextWriterStyle.FontWeight, "bold");
					writer.RenderBeginTag(HtmlTextWriterTag.Span);
					writer.WriteEncodedText(message);
					writer.RenderEndTag();
				}
			}
		}

		#region Event handlers

		protected override void OnLoad(System.EventArgs e)
		{
			// The flag is read before it can be set. A flag left by the previous request turns on
			// the auto-select script for this one and is then cleared; otherwise the script is
			// removed. On a non-postback load the flag is set for the next request, and the result
			// panel is shown or hidden based on the total count.
			if (NeedsToSelectFirstRow)
			{
				ResultGrid.JavaScriptAfterRefresh = string.Format(AutoselectFirstRowJavaScript, ResultGrid.ClientID);
				NeedsToSelectFirstRow = false;
			}
			else
			{
				ResultGrid.JavaScriptAfterRefresh = null;
			}

			if (!Page.IsPostBack)
			{
				NeedsToSelectFirstRow = true;
				HideResultPanelForResults(PolishResources.NoResults);
			}

			base.OnLoad(e);
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			// With multiselect on, a pending auto-select is dropped so that the first row is not
			// clicked.
			if (ResultGrid.Multiselect)
			{
				NeedsToSelectFirstRow = false;
			}
			// The Enter-key handlers are attached during pre-render, when the criteria controls
			// already exist.
			RegisterEnterPressedEvent();
			base.OnPreRender(e);
		}

		public event System.EventHandler<ValidatingCriteriaEventArgs> ValidatingCriteria;
		protected virtual void OnValidatingCriteria(ValidatingCriteriaEventArgs e)
		{
			if (ValidatingCriteria != null)
			{
				ValidatingCriteria(this, e);
			}
		}

		public event System.EventHandler<System.EventArgs> ValidatedCriteria;
		protected virtual void OnValidatedCriteria(System.EventArgs e)
		{
			if (ValidatedCriteria != null)
			{
				ValidatedCriteria(this, e);
			}
		}

		/// <summary>
		/// Click events run after OnLoad in a postback, so the flag set here is used by OnLoad of
		/// the next request. Selection is cleared and paging reset to page one before validation,
		/// whatever its outcome.
		/// </summary>
		void m_searchButton_Click(object sender, System.EventArgs e)
		{
			NeedsToSelectFirstRow = true;
			ResultGrid.SelectedValues.Clear();
			ResultGrid.CurrentPage = 1;

			var eventArgs = new ValidatingCriteriaEventArgs();
			OnValidatingCriteria(eventArgs);

			if (!eventArgs.Cancel)
			{
				OnValidatedCriteria(System.EventArgs.Empty);
				HideResultPanelForResults(PolishResources.NoResultsForSpecifiedCriteria);
			}

			// The handler's message is shown as a warning whether or not the search was cancelled.
			if (!string.IsNullOrEmpty(eventArgs.Message))
			{
				AddMessage(eventArgs.Message, VALIDATOR_TYPE.WARNING);
			}
		}

		#endregion
		[Browsable(false)]
		public FindItemsDelegate FindItemsDelegate { get; set; }

		/// <summary>
		/// Converts one-based paging into a skip offset: page 3 with size 10 gives skip 20 and take
		/// 10. The sort flag is true only for "asc" in any letter case. Without a delegate, the
		/// grid gets an empty table and a count of zero.
		/// </summary>
		void m_resultGrid_RefreshExt(out int a_allItemCount, out System.Data.DataTable a_dataSource, int a_pageSize, int a_pageNumber, string a_sortedColumnName, string a_sortOrder, IDictionary<string, string> a_params)
		{
			if (FindItemsDelegate != null)
			{
				// A using block accepts null, so when SearchErrorDomainEvent is not set the call
				// runs with no error action registered.
				using (GetRegisteredErrorAction())
				{
					a_dataSource = FindItemsDelegate.Invoke(
						(a_pageNumber - 1) * a_pageSize,
						a_pageSize,
						a_sortedColumnName,
						a_sortOrder.Equals("asc", System.StringComparison.OrdinalIgnoreCase),
						out a_allItemCount
					);
				}
			}
			else
			{
				a_allItemCount = 0;
				a_dataSource = new System.Data.DataTable();
			}
		}

		/// <summary>
		/// Kept in session so the flag survives between requests. Writing false removes the key
		/// instead of storing false, and a missing key reads as false.
		/// </summary>
		private bool NeedsToSelectFirstRow
		{
			get
			{
				return (bool?)Page.Session[NeedsToSelectFirstRowSessionKey] ?? false;
			}
			set
			{
				if (value)
				{
					Page.Session[NeedsToSelectFirstRowSessionKey] = true;
				}
				else
				{
					Page.Session.Remove(NeedsToSelectFirstRowSessionKey);
				}
			}
		}

		/// <summary>
		/// Uses only the out count of a call with zero skip, zero size and no sort. A count of zero
		/// hides the panel and adds the given warning; a nonzero count makes the panel visible
		/// again.
		/// </summary>
		void HideResultPanelForResults(string noItemsMessage)
		{
			if (!KeepEmptyResultPanelVisible)
			{
				int allItemsCount = 0;
				if (FindItemsDelegate != null)
				{
					using (GetRegisteredErrorAction())
					{
						FindItemsDelegate.Invoke(0, 0, null, null, out allItemsCount);
					}
				}
				if (allItemsCount == 0)
				{
					m_resultPanel.Visible = false;
					AddMessage(noItemsMessage, VALIDATOR_TYPE.WARNING);
				}
				else
				{
					m_resultPanel.Visible = true;
				}
			}
		}

		List<string> m_errorMessages;

		/// <summary>
		/// Messages go to the nearest ancestor MessageControl first, then to a BasePage, and
		/// otherwise into the local list that RenderContents writes. An unknown type throws only on
		/// the BasePage route.
		/// </summary>
		void AddMessage(string a_message, VALIDATOR_TYPE a_type)
		{
			if (m_findMessageControl)
			{
				Control ctrl = Parent;
				while ((ctrl != null) && !(ctrl is MessageControl))
				{
					ctrl = ctrl.Parent;
				}
				if (ctrl != null)
				{
					m_ancestorMessageControl = (MessageControl)ctrl;
				}
				m_findMessageControl = false;
			}

			if (m_ancestorMessageControl != null)
			{
				m_ancestorMessageControl.AddMessage(a_message, a_type);
				return;
			}

			var basePage = Page as BasePage;
			if (basePage != null)
			{
				switch (a_type)
				{
					case VALIDATOR_TYPE.ERROR:
						basePage.AddErrorMessage(a_message);
						break;
					case VALIDATOR_TYPE.WARNING:
						basePage.AddWarningMessage(a_message);
						break;
					case VALIDATOR_TYPE.INFO:
						basePage.AddInfoMessage(a_message);
						break;
					default:
						throw new System.ArgumentOutOfRangeException(nameof(a_type), a_type, null);
				}
				return;
			}

			if (m_errorMessages == null)
			{
				m_errorMessages = new List<string>();
			}
			m_errorMessages.Add(a_message);
		}


		/// <summary>
		/// Returns null when no domain event is set; callers depend on using accepting null.
		/// </summary>
		System.IDisposable GetRegisteredErrorAction()
		{
			return SearchErrorDomainEvent?.Register(ErrorAction);
		}

		// Registers Enter pressed event for criteria box.
		void RegisterEnterPressedEvent()
		{
			// Pressing Enter (key code 13) in the search panel clicks the search button and
			// returns false to stop the browser's default action. The same handler is added to
			// every text, drop-down and list control found by walking the criteria container's
			// tree with an explicit stack.
			if (CriteriaBoxTemplate != null)
			{
				EnsureChildControls();
				string jsScript = string.Format(
					@"javascript:if((event.which && event.which == 13) || (event.keyCode && event.keyCode == 13))
               {{{0}.click(); return false;}}
               else return true;",
					m_searchButton.ClientID);
				m_searchPanel.Attributes.Add("onkeydown", jsScript);

				Stack<Control> stack = new Stack<Control>();
				stack.Push(m_criteriaBoxContainer);
				Control ctrl;
				while (stack.Count > 0)
				{
					ctrl = stack.Pop();

					var webControl = ctrl as WebControl;
					if (webControl != null)
					{
						if (webControl is ITextControl ||
							webControl is IDropDownList ||
							webControl is ListControl)
						{
							webControl.Attributes.Add("onkeydown", jsScript);
						}
					}

					foreach (Control control in ctrl.Controls)
					{
						stack.Push(control);
					}
				}
			}
		}

		/// <summary>
		/// Naming container for instantiated templates, so the IDs inside each template are scoped
		/// to their own container.
		/// </summary>
		private class SearchPanelContainer : WebControl, INamingContainer
		{
			public SearchPanelContainer()
			{
			}
		}

		/// <summary>
		/// Optional. When it is set, each FindItemsDelegate call registers ErrorAction with it and
		/// disposes the returned handle when the call ends.
		/// </summary>
		[Browsable(false)]
		public DomainModelEvents.DomainEvent SearchErrorDomainEvent { get; set; }
	}
}
