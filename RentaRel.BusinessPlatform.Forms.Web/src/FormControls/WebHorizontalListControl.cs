/*
 * A web form container that shows one panel per element of a bound data list and lets the user add
 * and delete elements across postbacks. Each add or delete is recorded as an operation in a
 * collection kept in external view state under a per-list key. On later requests
 * FillControlCollectionInNormalMode replays the unsaved, unconsumed operations on the freshly
 * loaded list, builds the row panels and puts ghost panels where elements were deleted. Save
 * events apply pending deletes and then mark every operation saved, and the PreRenderComplete
 * handler clears the consumed and new flags so the next request starts clean. OnPreRender adds the
 * empty-list and closing panels and the client scripts for the accordion, tabs and header-row
 * layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.ListControls;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	/// <summary>
	/// Repeating list control built from a ListDefinition; it records list edits as operations so
	/// they survive postbacks until the form data is saved.
	/// </summary>
	[ControlDefinition(typeof(ListDefinition))]
	public class WebHorizontalListControl : WebBaseContainer, IHorizontalListControl, IRecurringListControl
	{
		/// <summary>
		/// Cached external view state key for the operation collection, built on first use by
		/// ListOperationsInfoIdent.
		/// </summary>
		private string m_ListOperationsInfoIdent;
		/// <summary>
		/// Holds the client ID of the selected tab in Tabs mode, so the selection survives a
		/// postback.
		/// </summary>
		private readonly HiddenField _hiddenField = new HiddenField();
		/// <summary>
		/// Created in OnPreRender; GetTabOrderSortedControlIds reads it, so that method needs
		/// OnPreRender to have run first.
		/// </summary>
		private RecurrentElementClosingPanel m_RecurrentElementClosingPanel;

		public new ListDefinition Definition
		{
			// Casts the base definition; the constructor only accepts a ListDefinition, so the
			// cast holds for instances built through it.
			get { return (ListDefinition) base.Definition; }
		}

		public ElementDeleteMode DeleteMode { get; set; }
		public DynamicHandler ElementInitNew { get; set; }

		public DynamicHandler ElementAdded { get; set; }

		public DynamicHandler ElementDeleted { get; set; }

		protected override bool AddContentWrapper
		{
			get { return true; }
		}

		/// <summary>
		/// The key joins a prefix, both data source paths and the client ID of the nearest
		/// enclosing recurrent panel, so the same list nested in different parent rows keeps
		/// separate operation collections.
		/// </summary>
		private string ListOperationsInfoIdent
		{
			get
			{
				// Computed once and then reused, so it reflects the data sources and parent panel
				// present at first access.
				if (string.IsNullOrEmpty(m_ListOperationsInfoIdent))
					m_ListOperationsInfoIdent = "ListOperationsInfo" + AdditionalDataSource + MainDataSource + ParentPanel?.ClientID ?? string.Empty;
				return m_ListOperationsInfoIdent;
			}
		}

		/// <summary>
		/// Nearest ancestor that is a RecurrentElementBasePanel, found by walking up the Parent
		/// chain; null when the list is not nested in a repeated row.
		/// </summary>
		private RecurrentElementBasePanel ParentPanel
		{
			get
			{
				for (Control cur = Parent; cur != null; cur = cur.Parent)
					if (cur is RecurrentElementBasePanel) return (RecurrentElementBasePanel)cur;
				return null;
			}
		}

		public DynamicValue<string> AddButtonTooltip { get; set; }
		public DynamicValue<string> DeleteButtonTooltip { get; set; }
		public DynamicValue<string> AddButtonStyles { get; set; }
		public DynamicValue<string> DeleteButtonStyles { get; set; }

		public WebHorizontalListControl(ListDefinition a_boListControl)
			: base(a_boListControl)
		{
			AddButtonCaption = a_boListControl.AddButtonCaption;
			DeleteButtonCaption = a_boListControl.DeleteButtonCaption;
			DeleteWithConfirmation = a_boListControl.DeleteWithConfirmation;
			DeleteConfirmationText = a_boListControl.DeleteConfirmationText;
			EmptyListMessage = a_boListControl.EmptyListMessage;
			MainDataSource = a_boListControl.MainDataSource;
			AddButtonLocation = a_boListControl.AddButtonLocation;
			DeleteButtonLocation = a_boListControl.DeleteButtonLocation;
			ShowAddButton = a_boListControl.ShowAddButton;
			ShowDeleteButton = a_boListControl.ShowDeleteButton;
			Mode = a_boListControl.Mode;
			// The content table type depends on Mode, so Mode must already be assigned at this
			// point.
			m_tbContentTable = ListContentTable.Create(Mode);
			DeleteConfirmationDialogTitle = a_boListControl.DeleteConfirmationDialogTitle;
			CanRemoveElement = a_boListControl.CanRemoveElement;
			UnableToRemoveElementMessage = a_boListControl.UnableToRemoveElementMessage;
			DeleteMode = a_boListControl.DeleteMode;
			FirstRowAsHeader = a_boListControl.FirstRowAsHeader;
			AddButtonImage = a_boListControl.AddButtonImage;
			AddButtonImageId = a_boListControl.AddButtonImageId;
			DeleteButtonImage = a_boListControl.DeleteButtonImage;
			DeleteButtonImageId = a_boListControl.DeleteButtonImageId;
			ElementAdded = a_boListControl.ElementAdded;
			ElementDeleted = a_boListControl.ElementDeleted;
			AddButtonTooltip = a_boListControl.AddButtonTooltip;
			DeleteButtonTooltip = a_boListControl.DeleteButtonTooltip;
			AddButtonStyles = a_boListControl.AddButtonStyles;
			DeleteButtonStyles = a_boListControl.DeleteButtonStyles;
		}

		public bool FirstRowAsHeader { get; set; }

		public string AddButtonImage { get; set; }
		public Guid? AddButtonImageId { get; set; }

		public string DeleteButtonImage { get; set; }
		public Guid? DeleteButtonImageId { get; set; }

		public ListMode Mode { get; set; }

		public bool DeleteWithConfirmation { get; set; }

		public DynamicValue<string> DeleteConfirmationText { get; set; }

		public DynamicValue<string> DeleteConfirmationDialogTitle { get; set; }

		public DynamicValue<string> AddButtonCaption { get; set; }

		public DynamicValue<string> DeleteButtonCaption { get; set; }

		public DynamicValue<string> EmptyListMessage { get; set; }

		public DynamicValue<bool> CanRemoveElement { get; set; }

		public DynamicValue<string> UnableToRemoveElementMessage { get; set; }

		public override void InnerAddCustomAttributes(string a_key, string a_value)
		{
			// Does nothing until AdjustNewOperations has built a panel for a newly added element
			// in this request.
			if (LastAddedPanel == null)
				return;

			// Forwards the attribute to every control of the most recently added row rather than
			// to the list itself.
			foreach (WebBaseControl control in LastAddedPanel.MyRecurrentElement.ControlList)
				control.InnerAddCustomAttributes(a_key, a_value);
		}

		public VtsPathWrapper MainDataSource { get; set; }

		public DynamicValue<bool> ShowAddButton { get; set; }

		public DynamicValue<bool> ShowDeleteButton { get; set; }
		/// <summary>
		/// Set in OnPreRender from ShowAddButton evaluated against this control; false before that.
		/// </summary>
		public bool ComputedShowAddButton { get; private set; }

		public AddButtonLocations AddButtonLocation { get; set; }

		public DeleteButtonLocations DeleteButtonLocation { get; set; }

		public int DeleteButtonTopMargin { get; set; }

		public int DeleteButtonTopMarginForHeaderRow { get; set; }

		private IDataList ListElement
		{
			get
			{
				// Resolves the list again on every access; a null result becomes a
				// ListEmptyException carrying a localized message and the data source path.
				IDataList result = DataAccess.GetDescendant<IDataList>(this, MainDataSource, this);
				if (result == null)
				{
					throw new ListEmptyException(
						string.Format(Resources.Lang.FormsWeb.GetListNieUdaloSiePobracListyZrodloDanych0,
							MainDataSource?.DataSource), MainDataSource?.DataSource, this);
				}

				return result;
			}
		}

		internal int ListLength
		{
			get
			{
				try
				{
					// Yields 0 when the list cannot be resolved, so loops over ListLength simply
					// run no times.
					return this.ListElement?.Count ?? 0;
				}
				catch (ListEmptyException)
				{
					return 0;
				}
			}
		}

		public int ListMarkerIndex
		{
			get
			{
				// Only a DataAccessProxy can supply the marker index; any other data access gives
				// -1.
				var dataAccessProxy = this.DataAccess as DataAccessProxy;

				if (dataAccessProxy == null)
					return -1;

				return dataAccessProxy.GetListMarkerIndex(this, this.MainDataSource.DataSource, this);
			}
		}

		public ListContentTable ContentTable => (ListContentTable)m_tbContentTable;

		/// <summary>
		/// Ignores the control; rows are built from the row definition in
		/// FillControlCollectionInNormalMode.
		/// </summary>
		public override void AddBaseControl(WebBaseControl baseControl)
		{ }

		public PostBackControl PostBackControl { get; private set; }

		protected override void OnInit(EventArgs a_e)
		{
		    // A posted key carrying a transferred form or subform load prefix plus this UniqueID
		    // marks every stored operation as consumed, so FillControlCollectionInNormalMode skips
		    // replaying them on this request.
		    if (Page.Request.Form.AllKeys.Any(x => x.Contains(WebSubFormControl.TransferedFormIdKeyPrefix + UniqueID)) ||
		        Page.Request.Form.AllKeys.Any(x => x.Contains(WebSubFormControl.TransferedSubFormLoadKeyPrefix + UniqueID)))
		    {
		        var operations = GetListOperationInfo();
		        operations.SetConsumption(true);
		        SetListOperationInfo(operations);
		    }

		    // Event handlers are attached before base.OnInit, so save, removal and merge events
		    // reach this list from this request onward.
		    Controls.Add(_hiddenField);

			Form.FormContainer.DataSaving += ListControlDataSaving;
			Form.FormContainer.DataSaved += ListControlDataSaved;
			Form.FormRemoved += Form_FormRemoved;
			Form.BeforeMerge += AdjustNewOperations;
			base.OnInit(a_e);
		}

		/// <summary>
		/// Dropping the operation collection when the form is removed stops stale operations being
		/// replayed later.
		/// </summary>
		void Form_FormRemoved(object sender, EventArgs e)
		{
			SetListOperationInfo(null);
		}

		protected override void FillControlCollection()
		{
			// Rows are built before the base fills the rest of the container.
			FillControlCollectionInNormalMode();

			base.FillControlCollection();

			if (m_header != null)
				m_header.CssClass = "portlet-title";

			// The postback control takes the add and delete callbacks and is inserted at index 0
			// so it comes first in the body.
			PostBackControl = new PostBackControl(AddNewElement, DeleteElement, BodyControl);
			BodyControl.Controls.AddAt(0, PostBackControl);
		}

		private void FillControlCollectionInNormalMode()
		{
			// A forced rebuild discards all recorded operations and starts from the list as
			// stored.
			if (IsForced == true)
				SetListOperationInfo(null);
			ListOperationCollection lstOperations = GetListOperationInfo();
			IDataList bdeList;
			try
			{
				bdeList = ListElement;
			}
			catch (ListEmptyException)
			{
				// With the old data structures a missing list ends the build with no panels; with
				// the new ones the build continues with a null list, so nothing is replayed and no
				// rows are made, but the header and ghost panels still are.
				if (!Form.UseNewDataStructures)
					return;
				bdeList = null;
			}

			// Operations replay in recording order, because each stored ElementIndex refers to the
			// list as it stood when that operation was recorded.
			foreach (ListOperation operation in lstOperations)
			{
				if (bdeList == null || operation.OperationSaved || operation.OperationConsumed)
					continue;

				if (operation.OperationType == ListOperationType.ADD)
				{
					IDataElement lastAddedElement = bdeList.AddNew();
					OnElementInitNew(lastAddedElement);
				}
				else
				{
					DeleteListElement(bdeList, operation, true);
				}
			}
			// Everything is marked consumed after the replay so later steps in this request, such
			// as DeleteListElement and the saving handler, do not apply the same operation twice.
			lstOperations.SetConsumption(true);
			SetListOperationInfo(lstOperations);

			// The header row is a portlet from FirstRowDefinition placed at position 0 ahead of
			// the data rows.
			if (FirstRowAsHeader && Definition.FirstRowDefinition != null)
			{
				var firstRowWebPortlet = new WebPortlet(Definition.FirstRowDefinition)
				{
					ParentContainer = this,
					CssClass = "a-repeatable-element"
				};
				var customPanel = new RecurrentElementCustomPanel(this)
				{
					Controls =
					{
						firstRowWebPortlet
					},
					CssClass = "col-md-12 a-repeatable-header"
				};
				ContentTable.MarkPanelAt(customPanel, 0);
			}

			// One panel per element, with its index; the last gets the extra "last" CSS class.
			for (int i = 0; i < ListLength; i++)
			{
				var panel = new RecurrentElementPanel(Definition.RowDefinition, this, ((IWithDataElement)bdeList)[i], i);
				if (i == ListLength - 1)
					panel.CssClass += " last";
				ContentTable.MarkPanel(panel);
			}

			// A sorted copy is used so the stored collection keeps its recording order, which
			// replay depends on.
			var lstOperationsSorted = new ListOperationCollection();
			lstOperationsSorted.AddRange(lstOperations);
			lstOperationsSorted.Sort();

			// Ghosts go in by ascending real position; for example, after deleting real positions
			// 1 and 3 of five rows, three rows remain and ghosts at 1 then 3 restore the layout
			// row, ghost, row, ghost, row.
			foreach (var operation in lstOperationsSorted)
			{
				if (operation.OperationType == ListOperationType.DELETE)
					ContentTable.MarkPanelAt(new RecurrentElementGhostPanel(this), operation.ElementRealPosition);
			}

			ContentTable.AddMarkedPanels();
		}

		private void DeleteListElement(IDataList list, ListOperation loIter, bool invokeOnElementDelete)
		{
			// The element is looked up by its recorded index in the list as it is now.
			IDataElement element = list[loIter.ElementIndex];

			// With the new structures the element stays in the list here and the cascade delete
			// runs only for an unconsumed operation; the delete event is raised before that
			// delete.
			if (Form.UseNewDataStructures)
			{
				if (invokeOnElementDelete)
				{
					OnElementDelete(element);
				}
				if (DeleteMode == ElementDeleteMode.Cascade && !loIter.OperationConsumed)
				{
					DataAccess.DeleteElement(element);
				}
			}
			else
			{
				// With the old structures the element is removed from the list first, then deleted
				// from storage in Cascade mode, then the event is raised.
				list.Remove(element);
				if (DeleteMode == ElementDeleteMode.Cascade)
				{
					DataAccess.DeleteElement(element);
				}
				if (invokeOnElementDelete)
				{
					OnElementDelete(element);
				}
			}
		}

		public override List<string> GetTabOrderSortedControlIds()
		{
			// Only the closing panel takes part in tab order, and only while it is visible.
			if (!m_RecurrentElementClosingPanel.Visible)
			{
				return new List<string>();
			}
			return new List<string>
			{
				m_RecurrentElementClosingPanel.ClientId
			};
		}

		protected override void OnPreRender(EventArgs a_e)
		{
			// Subscribed here so OnPreRenderComplete resets the operation flags at the end of
			// every request that reaches pre-render.
			Page.PreRenderComplete += OnPreRenderComplete;

			ComputedShowAddButton = ShowAddButton.GetValue(this);

			var lstOperations = GetListOperationInfo();

			ApplyListModeStyle();

			if (Mode == ListMode.Comment)
			{
				// In Comment mode the trailing panels for unsaved adds stay editable; the others
				// lose their delete button and show in normal mode, e.g. five panels with two
				// unsaved adds lock the first three.
				ContentTable.Panels.GetRange(0, ContentTable.Panels.Count - lstOperations.UnsavedAddOperationCount).ForEach(a =>
				{
					var panel = a as RecurrentElementPanel;
					if (panel != null)
					{
						panel.MyDeleteButton.Visible = false;
						panel.MyRecurrentElement.ControlDisplayMode = BusinessPlatform.Common.Navigation.DisplayMode.Normal;
					}
				});
			}

			if (FirstRowAsHeader)
			{
				// The first data row that has a real position and no recorded delete gets the top
				// margin meant for the row under the header.
				var firstRow = ContentTable.Panels
					.OfType<RecurrentElementPanel>()
					.ToArray()
					.OfType<RecurrentElementPanel>()
					.FirstOrDefault(x => x.RealPosition > -1 && !lstOperations.Any(y => y.ElementRealPosition == x.RealPosition && y.OperationType == ListOperationType.DELETE));

				if (firstRow != null)
					firstRow.MyDeleteButton.TopMargin = DeleteButtonTopMarginForHeaderRow;
			}

			// The empty-list message panel is added only when no panel of any kind was placed.
			if (ContentTable.Panels.Count == 0)
				ContentTable.AddPanel(new RecurrentElementEmptyInfoPanel(this), false);

			m_RecurrentElementClosingPanel = new RecurrentElementClosingPanel(this);

			// The closing panel is always added last, after any empty-list panel.
			ContentTable.AddPanel(m_RecurrentElementClosingPanel, false);

			base.OnPreRender(a_e);

			if (Mode == ListMode.Accordion)
			{
				// Accordion mode turns the content into a Kendo panel bar that keeps one item open
				// at a time.
				JsArgumentsHelper.AddDomReady(Page, $"$('#{ValidClientId}>.portlet-wrapper>.portlet-content').kendoPanelBar({{ expandMode: 'single', collapse: VBP.UnselectPanelBar }})");
			}
			else if (Mode == ListMode.Tabs)
			{
				// Tabs mode writes an inline script that starts the tab strip on either container
				// layout and passes it the hidden field ID for the selected tab.
				BodyControl.Controls.Add(
					new LiteralControl(
						$"<script>$('#{
							ValidClientId
						}>.portlet-wrapper>.portlet-content>.k-tabstrip-wrapper>.a-tabs-container, #{
							ValidClientId
						}>.portlet-wrapper>.portlet-content>.a-tabs-container').tabStrip({KendoBaseControl.SerializeToJson(new { hiddenFieldId = _hiddenField.ClientID }, null)});</script>"));
			}

			// When the header row sits above rows that have a delete column, a DOM-ready script
			// copies the width of a normal row's content cell to the header's content cell so the
			// header columns line up with the rows.
			if (FirstRowAsHeader && DeleteButtonLocation == DeleteButtonLocations.Table)
			{
				var headerPanel = ContentTable.Panels.OfType<RecurrentElementPanel>().FirstOrDefault();

				if (headerPanel?.MyDeleteButton.Visible ?? false)
				{
					string headerFlexValues = "{'flex':'1 1 0', 'overflow-y': 'auto'}";
					JsArgumentsHelper.AddDomReady(Page, "{" +
						$"const portletWidth = $('#{ValidClientId} div:not(.a-repeatable-header) > .portlet-tools-column .portlet-content').width();" +
						$"if(portletWidth > 0){{" +
						$"$('#{ValidClientId} .a-repeatable-header .portlet-content').width(portletWidth); " +
						$"$('#{ValidClientId} .a-repeatable-header .portlet-content').css('flex','0 0 auto'); " +
						$"$('#{ValidClientId} .a-repeatable-header .portlet-content + *').css({headerFlexValues})" +
						"}}");
				}
			}
		}

		internal RecurrentElementPanel LastAddedPanel { get; private set; }

		/// <summary>
		/// Runs on the form's BeforeMerge event and adds panels only for operations recorded during
		/// this request.
		/// </summary>
		void AdjustNewOperations(object sender, EventArgs e)
		{
			var lstOfNewOpearations = GetListOperationInfo().FindAll(a => a.OperationNew);
			foreach (ListOperation loOperation in lstOfNewOpearations)
			{
				if (loOperation.OperationType == ListOperationType.ADD)
				{
					// A new add always shows the list's last element, because AddNewElement
					// appends to the list.
					int lastElementPosition = ListLength - 1;

					// The new row is forced so its controls are built fresh instead of from
					// earlier state.
					LastAddedPanel = new RecurrentElementPanel(
						Definition.RowDefinition, this, ListElement[lastElementPosition], lastElementPosition)
					{
						MyRecurrentElement =
						{
							IsForced = true
						}
					};

					ContentTable.MarkPanel(LastAddedPanel);
					ContentTable.AddPanel(LastAddedPanel, true);
					continue;
				}
				// A delete recorded in this request swaps the panel at its real position for a
				// ghost.
				ContentTable.ChangeByGhostPanel(loOperation.ElementRealPosition, this);
			}
		}

		/// <summary>
		/// Prepends a mode class to the comma-separated class list; each call prepends again, so
		/// the method is expected to run once per request.
		/// </summary>
		private void ApplyListModeStyle()
		{
			switch (Mode)
			{
				case ListMode.Normal:
					CssClass = "a-repeater-normal," + CssClass;
					break;

				case ListMode.Comment:
					CssClass = "a-repeater-comment," + CssClass;
					break;

				case ListMode.Accordion:
					CssClass = "a-repeater-accordion," + CssClass;
					break;

				case ListMode.Tabs:
					CssClass = "a-repeater-tabs," + CssClass;
					break;
			}
		}

		private void OnPreRenderComplete(object sender, EventArgs e)
		{
			// Clearing the consumed and new flags lets the next request replay every still-unsaved
			// operation and treats none as recorded in that request.
			var loColOperations = GetListOperationInfo();
			loColOperations.SetConsumption(false);
			loColOperations.SetNew(false);
			SetListOperationInfo(loColOperations);
		}

		protected override void AddContentTable()
		{
			base.AddContentTable();
			// Tabs mode overrides the definition's button locations: add goes in the header,
			// delete goes in the table.
			if (Mode == ListMode.Tabs)
			{
				var wtb = (Bootstrap.Table)ContentControl;
				wtb.CssClasses.Clear();
				wtb.CssClasses.Add("a-tabs-container");
				wtb.ShouldRenderTags = true;
				AddButtonLocation = AddButtonLocations.Header;
				DeleteButtonLocation = DeleteButtonLocations.Table;
			}
		}

		public override void Page_PreRenderComplete(object sender, EventArgs e)
		{
			base.Page_PreRenderComplete(sender, e);
			// Prepends the list class in the same comma-separated format as ApplyListModeStyle.
			CssClass = "a-repeatable-list," + CssClass;
			if (Mode == ListMode.Tabs)
			{
				var contentTable = (ListContentTableWithHeaderRow)ContentTable;
				// A tab added in this request becomes the selected one; otherwise the tab the
				// client posted back in the hidden field is made active again.
				string selectedTabId = contentTable.LastAddedId;
				if (selectedTabId != null)
				{
					_hiddenField.Value = selectedTabId;
				}
				else
				{
					if (!string.IsNullOrEmpty(_hiddenField.Value))
					{
						contentTable.SetActive(_hiddenField.Value);
					}
				}
			}
		}

		private void ListControlDataSaving(object sender, DataSavingEventArgs e)
		{
			IDataList lstList;

			// A list that cannot be resolved means there is nothing to delete before saving.
			try
			{
				lstList = ListElement;
			}
			catch (ListEmptyException)
			{
				if (!Form.UseNewDataStructures)
					return;
				lstList = null;
			}

			if (lstList == null)
				return;

			var loLstOperations = GetListOperationInfo();

			// Pending deletes are applied just before saving, without raising the delete event,
			// since DeleteElement already raised it at click time.
			foreach (var loIter in loLstOperations.Where(x => !x.OperationSaved && !x.OperationConsumed && x.OperationType == ListOperationType.DELETE))
			{
				DeleteListElement(lstList, loIter, false);
				// Marked consumed so a later replay in the same request skips it.
				loIter.OperationConsumed = true;
			}

			SetListOperationInfo(loLstOperations);
		}

		private void ListControlDataSaved(object a_sender, DataSavedEventArgs a_e)
		{
			var operations = GetListOperationInfo();
			// Saved operations are no longer replayed and stop counting toward
			// UnsavedAddOperationCount, but they stay in the collection.
			operations.SetAsSaved();
			SetListOperationInfo(operations);
		}

		internal void OnElementInitNew(IDataElement a_lastAddedElement)
		{
			var factory = ObjectBuilder.GetInstance<IFormContextFactory>();
			// The init handler comes from the definition, not from the ElementInitNew property.
			Definition.ElementInitNew?.Invoke(factory.CreateFormContext(this, Form, a_lastAddedElement));
		}

		internal void OnElementAdded(IDataElement a_lastAddedElement)
		{
			var factory = ObjectBuilder.GetInstance<IFormContextFactory>();
			ElementAdded?.Invoke(factory.CreateFormContext(this, Form, a_lastAddedElement));
		}

		internal void OnElementDelete(IDataElement a_elementDeleted)
		{
			var factory = ObjectBuilder.GetInstance<IFormContextFactory>();
			ElementDeleted?.Invoke(factory.CreateFormContext(this, Form, a_elementDeleted));
		}

		// response to the event catch in PostBackControl _addButton_ClickHandler method
		public void AddNewElement()
		{
			// The element is added to the list before the operation is recorded; the init event is
			// raised before the added event.
			IDataElement lastAddedElement = ListElement.AddNew();
			var operations = GetListOperationInfo();
			operations.Add(new ListOperation(ListOperationType.ADD) { OperationNew = true });
			SetListOperationInfo(operations);

			OnElementInitNew(lastAddedElement);
			OnElementAdded(lastAddedElement);
		}

		// response to the event catch in PostBackControl _deleteButton_ClickHandler method
		public void DeleteElement(int a_elementIndex, int a_elementRealPosition)
		{
			var operations = GetListOperationInfo();
			// A repeated click on the same index and real position is ignored, so the delete is
			// recorded and its event raised only once.
			if (operations.Any(x => x.ElementIndex == a_elementIndex && x.ElementRealPosition == a_elementRealPosition && x.OperationType == ListOperationType.DELETE))
			{
				return;
			}

			operations.Add(new ListOperation(ListOperationType.DELETE) { ElementIndex = a_elementIndex, ElementRealPosition = a_elementRealPosition, OperationNew = true });
			SetListOperationInfo(operations);

			// The delete event is raised before the element leaves the list, so handlers still see
			// it at its index.
			OnElementDelete(ListElement[a_elementIndex]);

			if (operations.FirstOrDefault(x => x.ElementIndex == a_elementIndex && !x.OperationConsumed) != null)
			{
				ListElement.Remove(ListElement[a_elementIndex]);
			}
		}

		public void DeleteAllElements()
		{
			var operations = GetListOperationInfo();

			// One delete per current element is recorded, with real position equal to its place.
			// With the new data structures the index equals the place too, so with 3 elements the
			// operations are (0,0), (1,1) and (2,2). With the old structures each replayed delete
			// removes the element, so the index is always 0. Only then is the list cleared. No
			// delete event is raised here.
			operations.AddRange(Enumerable.Range(0, ListElement.Count).Select(a_index =>
				new ListOperation(ListOperationType.DELETE) { ElementIndex = Form.UseNewDataStructures ? a_index : 0, ElementRealPosition = a_index, OperationNew = true }));

			ListElement.Clear();
			SetListOperationInfo(operations);
		}

		public string GetBasePanelControlUniqueID(string a_controlUniqueId)
		{
			// Delegates to the content table to find the unique ID of the row panel holding the
			// given control.
			return ContentTable.FindParentPanelControlUniqueId(a_controlUniqueId);
		}

        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            // Adds this list's settings to the record the base builds; dynamic values are
            // evaluated against this control and give null when unset.
            var wcControl = base.GetCtlTreeRecord(a_referencedPaths);
            FillCtlTree(wcControl, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { "DeleteConfirmationDialogTitle",() => DeleteConfirmationDialogTitle?.GetValue(this) },
                { "FirstRowAsHeader",() => FirstRowAsHeader },
                { "AddButtonImageId",() => AddButtonImageId },
                { "DeleteButtonImageId",() => DeleteButtonImageId },
                { "Mode",() => Mode.ToString() },
                { "DeleteMode",() => DeleteMode.ToString() },
                { "DeleteWithConfirmation",() => DeleteWithConfirmation },
                { "DeleteConfirmationText",() => DeleteConfirmationText?.GetValue(this) },
                { "AddButtonLocation",() => AddButtonLocation.ToString() },
                { "DeleteButtonLocation",() => DeleteButtonLocation.ToString() },
                { "ShowAddButton",() => ShowAddButton?.GetValue(this) },
                { "ShowDeleteButton",() => ShowDeleteButton?.GetValue(this) },
                { "MainDataSource",() => MainDataSource },
                { "AddButtonCaption",() => AddButtonCaption?.GetValue(this) },
				{ "AddButtonTooltip",() => AddButtonTooltip?.GetValue(this) },
				{ "DeleteButtonTooltip",() => DeleteButtonTooltip?.GetValue(this) },
				{ "AddButtonStyles",() => AddButtonStyles?.GetValue(this) },
				{ "DeleteButtonStyles",() => DeleteButtonStyles?.GetValue(this) },
				{ "DeleteButtonCaption",() => DeleteButtonCaption?.GetValue(this) },
                { "EmptyListMessage",() => EmptyListMessage?.GetValue(this) },
                { "CanRemoveElement",() => CanRemoveElement?.GetValue(this) },
                { "UnableToRemoveElementMessage",() => UnableToRemoveElementMessage?.GetValue(this) }
            });
            return wcControl;
        }

		private void SetListOperationInfo(ListOperationCollection a_operations)
		{
			// Callers change the collection and then store it back through this method; keep that
			// pattern when adding new operation handling.
			AddToExternalViewState(ListOperationsInfoIdent, a_operations);
		}

		private ListOperationCollection GetListOperationInfo()
		{
			// Creates and stores an empty collection on first access, so callers never receive
			// null.
			if (GetFromExternalViewState(ListOperationsInfoIdent) == null)
			{
				AddToExternalViewState(ListOperationsInfoIdent, new ListOperationCollection());
			}
			return (ListOperationCollection)GetFromExternalViewState(ListOperationsInfoIdent);
		}

		/// <summary>
		/// One recorded add or delete; it is serializable because it is kept in external view
		/// state.
		/// </summary>
		[Serializable]
		internal class ListOperation : IComparable
		{
			private ListOperationType m_enOperationType;
			private int m_nElement;
			private int m_nElementRealPosition;
			private bool m_saved;

			public int ElementRealPosition
			{
				get { return m_nElementRealPosition; }
				set
				{
					m_nElementRealPosition = value;
				}
			}

			/// <summary>
			/// For deletes, the index the element had in the list when the delete was recorded;
			/// adds leave it 0.
			/// </summary>
			public int ElementIndex
			{
				get { return m_nElement; }
				set
				{
					m_nElement = value;
				}
			}

			internal ListOperationType OperationType
			{
				get { return m_enOperationType; }
				set { m_enOperationType = value; }
			}

			internal bool OperationSaved
			{
				get { return m_saved; }
				set { m_saved = value; }
			}

			//Mark element as processed to prevent double deletion
			internal bool OperationConsumed { get; set; }

			//To fire deletion even when element is just added.
			internal bool OperationNew { get; set; }

			internal ListOperation(ListOperationType a_enOperationType)
			{
				m_enOperationType = a_enOperationType;
			}


			#region IComparable Members

			/// <summary>
			/// Orders by real position only, which is what placing ghost panels needs; any other
			/// argument type fails the cast.
			/// </summary>
			public int CompareTo(object a_obj)
			{
				return ElementRealPosition.CompareTo(((ListOperation)a_obj).ElementRealPosition);
			}

			#endregion
		}

		/// <summary>
		/// Ordered operation log for one list; the bulk setters below change every entry.
		/// </summary>
		[Serializable]
		internal class ListOperationCollection : List<ListOperation>
		{

			public int UnsavedOperationCount
			{
				get
				{
					return FindAll(a => !a.OperationSaved).Count;
				}
			}

			public int UnsavedAddOperationCount
			{
				get
				{
					// Counts adds not yet saved; Comment mode uses it to leave that many trailing
					// panels editable.
					return FindAll(a => !a.OperationSaved && a.OperationType == ListOperationType.ADD).Count;
				}
			}

			#region operations

			internal void SetAsSaved()
			{
				// Called after the form data is saved, so every operation recorded so far counts
				// as saved.
				foreach (ListOperation loIter in this)
				{
					loIter.OperationSaved = true;
				}
			}

			//Mark as consumed to prevent double deletion
			internal void SetConsumption(bool a_consumptionStatus)
			{
				foreach (ListOperation loIter in this)
				{
					loIter.OperationConsumed = a_consumptionStatus;
				}
			}

			public void SetNew(bool a_newStatus)
			{
				// Cleared at the end of each request, so OperationNew marks only operations
				// recorded during the current request.
				foreach (ListOperation loIter in this)
				{
					loIter.OperationNew = a_newStatus;
				}
			}

			#endregion operations
		}
	}
}
