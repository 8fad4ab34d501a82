/*
 * Hosts a configured list inside a form as a one-cell table, and shows an access-denied label in
 * its place when a required right is not granted. The constructor copies the list, preview and
 * rendering settings from the definition. OnInit points the list at its computed id and sets its
 * parameters, and FillControlCollection decides whether the list or a label goes into the cell.
 * OnLoad restores saved list state and, inside a tab, defers loading until the owning
 * WebTabControl's tab is opened through script. Once the list is dropped for lack of rights,
 * CustomListToDisplay is null, and most later steps skip or render the label instead. An extension
 * method finds the form that owns a list by walking up its parents.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	#region Usings

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using RentaRel.BusinessPlatform.Application.Contracts.Configuration;
	using RentaRel.BusinessPlatform.Application.Contracts;
	using RentaRel.BusinessPlatform.Common;
	using RentaRel.BusinessPlatform.Common.ActionFramework;
	using RentaRel.BusinessPlatform.Common.Enums;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Common.Navigation;
	using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
	using RentaRel.BusinessPlatform.Common.Web;
	using RentaRel.BusinessPlatform.Common.Web.Controls;
	using RentaRel.BusinessPlatform.Forms.Attributes;
	using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
	using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
	using RentaRel.BusinessPlatform.Forms.FormControls;
	using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
	using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
	using RentaRel.BusinessPlatform.Forms.Web.State;
	using RentaRel.BusinessPlatform.Forms.Web.Utility;
	using RentaRel.BusinessPlatform.Guts;
	using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
	using RentaRel.BusinessPlatform.Lists.Web.CustomControls;
	using RentaRel.BusinessPlatform.Lists.Web.Interfaces;
	using RentaRel.BusinessPlatform.Rights.Contracts;
	using static RentaRel.BusinessPlatform.Forms.Web.Script.Builder;
	using Preview = RentaRel.BusinessPlatform.Forms.Web.FormControls.WebAjaxControl.Preview;
	using RentaRel.Framework;
	using RentaRel.VersionServer;
    using VTS2.Base.Data;

	#endregion

	[ControlDefinition(typeof(ListWrapperDefinition))]
	public class WebSubListControl : WebBaseContainer, ISubListControl, IWithoutRow
	{
		/// <summary>
		/// Starts as an empty list and is set to null in AddListControl when the viewer lacks the
		/// list's right; the null checks below key off that.
		/// </summary>
		public List CustomListToDisplay { get; private set; }
		/// <summary>
		/// Holds the id computed in OnInit from List; it stays unset when List is null or empty.
		/// </summary>
		public VersionId ComputedListId { get; protected set; }

		protected override bool AddContentWrapper
	    {
	        get
	        {
	            return true;
	        }
	    }

        /// <summary>
		/// This is the predefined list
		/// </summary>
		public DynamicValue<VersionId> List { get; set; }

		/// <summary>
		/// Narrows the base definition; the cast holds because the constructor only accepts a
		/// ListWrapperDefinition.
		/// </summary>
		public new ListWrapperDefinition Definition
		{
			get { return (ListWrapperDefinition)base.Definition; }
		}
		public bool IsPreviewSwitchOn { get; set; }

		public DynamicValue<string> PreviewControlName { get; set; }

		public DynamicValue<VersionId> PreviewForm { get; set; }

        /// <summary>
        /// Initialize constructor with empty list
        /// </summary>
        public WebSubListControl(ListWrapperDefinition a_boCustomListWrapper)
            : base(a_boCustomListWrapper)
        {
            CustomListToDisplay = new List();

            List = a_boCustomListWrapper.List;

            PreviewForm = a_boCustomListWrapper.PreviewForm;
            PreviewControlName = a_boCustomListWrapper.PreviewControlName;
            IsPreviewSwitchOn = a_boCustomListWrapper.IsPreviewSwitchOn;
            RenderContentOnly = a_boCustomListWrapper.RenderContentOnly;
        }

	    public override HandlerControlAssignment[] HandlerControlAssignments
        {
            get
            {
                // Only action buttons get a handler. Each one is keyed by its button id as a
                // string so a postback can route back to this control. A list hidden for want of
                // its right has none.
                if (CustomListToDisplay == null)
                    return new HandlerControlAssignment[0];
                return CustomListToDisplay.ListDefinition.ActionPanel.Buttons.Where(x => x.IsActionButton).Select(x =>
                    new HandlerControlAssignment(x.OnClick, this, x.Id.ToString())
               ).ToArray();
            }
        }

	    protected override void OnInit(EventArgs e)
        {
            // Only a present list with a non-empty List value is wired up: the form links list
            // selection to this control, the list is marked as initialized by hand, and its id
            // comes from evaluating List against this control.
            if (CustomListToDisplay != null && !List.IsNullOrEmpty())
            {
                Form.ConnectListSelection(this);

                CustomListToDisplay.ListInitializedManually = true;
                CustomListToDisplay.ListId = ComputedListId = List.ComputeVersionId(this);
                CustomListToDisplay.ContextProvider = Form.FormContainer.ContextProvider;

                // Parameters from the definition are evaluated first and form parameters are
                // merged into them, so the list sees both; without definition parameters the list
                // gets the form's parameters as they are.
                var directParams = Definition?.Parameters?.CalculateParams(this, true);
                if (directParams != null)
                {
                    var inputParameters = new InputParameters(directParams);
                    inputParameters.MergeParameters(Form.Parameters, true);
                    CustomListToDisplay.Parameters = inputParameters;
                }
                else
                {
                    CustomListToDisplay.Parameters = Form.Parameters;
                }

                base.OnInit(e);
            }
            else
            {
                base.OnInit(e);
            }
            // After each save the parent id is recomputed, since a saved record can supply the
            // element id that SetParent falls back to.
            Form.DataSaved += (_, _) =>
            {
                SetParent();
            };

            SetReadOnly += SetControlsReadOnly;
        }
        
        private void SetControlsReadOnly()
        {
            CustomListToDisplay.ActionPanel.Mode = DisplayMode.ReadOnly;
            CustomListToDisplay.ActionPanel.SetButtonsAccessibility();
        }

		public override void AddBaseControl(WebBaseControl baseControl)
		{
		}

		protected override void FillControlCollection()
		{
			AddListControl();
			base.FillControlCollection();
		}

		private void SetParent()
		{
			if (CustomListToDisplay == null)
			{
				return;
			}

            // A parent element id of -1 means none is set, so the form's current element id is
            // used, or -1 when there is no element; for example, -1 with element 42 gives 42,
            // while 17 stays 17.
            CustomListToDisplay.ParentId = ParentContainer.ParentElementID == -1 ? Form.DataAccess.Element?.Id ?? -1 : ParentContainer.ParentElementID;
		}

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (CustomListToDisplay == null)
            {
                return;
            }
            // The list counts as rendered only when both the full and the partial render flags are
            // set.
            CustomListToDisplay.WasRendered = WasRendered && WasPartialRendered;
            SetParent();

            // State saved for this list under its ClientID is handed to InitializeList; a missing
            // entry passes null.
            if (!Form.FormContainer.State.ListStates.TryGetValue(ClientID, out var state))
            {
                state = null;
            }

            CustomListToDisplay.DisplayMode = ControlDisplayMode;
            CustomListToDisplay.InitializeList(state);

            if (ParentTab == null)
            {
                return;
            }

            // The tab's container is cast to WebTabControl, so a tab held by any other container
            // throws here.
            var webTabControl = (WebTabControl)ParentTab.ParentContainer;
            switch (webTabControl.ListLoadingMode)
            {
                // In Default mode the loading script is registered only for lists that would not
                // fill their grid at start; Custom mode turns off start-up loading and filling and
                // always defers to the script.
                case ListLoadingMode.Default:
                    if (!CustomListToDisplay.LoadGridOnStart)
                    {
                        RegisterListLoadingScript(webTabControl);
                    }
                    break;
                case ListLoadingMode.Custom:
                    CustomListToDisplay.LoadGridOnStart = false;
                    CustomListToDisplay.FillOnStart = false;
                    RegisterListLoadingScript(webTabControl);

                    break;
            }
        }

	    protected override void OnPreRender(EventArgs a_e)
	    {
	        base.OnPreRender(a_e);

	        InitListPreview();
	    }

        private void RegisterListLoadingScript(WebTabControl temp)
        {
            // GetTabindex is zero-based and the script takes a number one higher, so a list on the
            // third tab (index 2) passes 3.
            Func<bool, string> generateloadingListJavaScript = GenerateloadingListJavaScript(temp.ValidClientId, temp.GetTabindex(ParentTab) + 1, ValidClientId);

            // The same generator yields two scripts: with false it runs on each click of the tab
            // strip, and with true it goes to the form's start-up scripts.
            temp.CustomEvents.Add(new CustomEvent
            {
                Name = "OnClick",
                JavaScript = generateloadingListJavaScript(false),
                JavaScriptControlEvent = new AvailableControlEvent() { ActionName = "onclick", Name = "OnClick" },
            });

            Form.JavaScriptsToRun.Add(generateloadingListJavaScript(true));
        }

        protected override void Render(HtmlTextWriter a_writer)
        {
            // Inside an update panel the control draws nothing unless that panel asks for its
            // content.
            if (!ShouldRender(this))
            {
                return;
            }

            // With RenderContentOnly, the list, or the access-denied label when it was dropped, is
            // written directly without the base container's markup.
            if (RenderContentOnly)
            {
                if (CustomListToDisplay == null)
                {
                    new System.Web.UI.WebControls.Label { Text = Localization.AccessDeniedToViewTheList }.RenderControl(a_writer);
                }
                else
                {
                    CustomListToDisplay.RenderControl(a_writer);
                }
            }
            else
            {
                base.Render(a_writer);
            }
        }

        public override void Page_PreRenderComplete(object sender, EventArgs e)
	    {
	        base.Page_PreRenderComplete(sender, e);
	        if (CustomListToDisplay == null)
	        {
	            return;
	        }

	        // A read-only computed mode in Edit or ReadOnly forces the list read-only; otherwise
	        // the list follows this control's mode, and PreviousDisplayMode is given the same
	        // value.
	        if (((this.ControlDisplayMode == DisplayMode.Edit) || (this.ControlDisplayMode == DisplayMode.ReadOnly)) && (ComputedControlReadOnlyMode.Value == ReadOnlyMode.ReadOnly))
	            CustomListToDisplay.DisplayMode = CustomListToDisplay.PreviousDisplayMode = DisplayMode.ReadOnly;
	        else
	            CustomListToDisplay.DisplayMode = CustomListToDisplay.PreviousDisplayMode = this.ControlDisplayMode;
	    }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return CustomListToDisplay == null ? new List<string>() : CustomListToDisplay.GetTabOrderSortedControlIds();
        }

	    /// <summary>
	    /// Walks up to the nearest UpdatePanelControl, starting with the control itself; when none
	    /// is found, rendering proceeds.
	    /// </summary>
	    private static bool ShouldRender(Control parent)
		{
	        while (parent != null && !(parent is UpdatePanelControl))
	        {
	            parent = parent.Parent;
	        }

	        var updatePanel = parent as UpdatePanelControl;
	        return updatePanel == null || updatePanel.ShouldRenderContent;
        }

		private void InitListPreview()
		{
			// Runs from OnPreRender, after the list has been added or dropped, and acts only when
			// the preview switch is on.
			if (!IsPreviewSwitchOn || CustomListToDisplay == null)
			{
				return;
			}

			ConnectEventToList(CustomListToDisplay);
			Preview.RegisterScript(this, this);
		}

		private void ConnectEventToList(List a_list)
		{
			// One show-preview script is attached twice, to the list's click event and to its load
			// event.
			var script = Preview.GetShowFunction(this);

			var event1 = AvailableControlEvent.ClickEvent();
			var customEvent = new CustomEvent { JavaScript = script, JavaScriptControlEvent = event1, Name = event1.Name };
			a_list.CustomEvents.Add(customEvent);

			var event2 = AvailableControlEvent.OnLoadEvent();
			var customEvent2 = new CustomEvent { JavaScript = script, JavaScriptControlEvent = event2, Name = event2.Name };
			a_list.CustomEvents.Add(customEvent2);
		}

		// ReSharper disable once SuggestBaseTypeForParameter
		private static Func<bool, string> GenerateloadingListJavaScript(string a_tabsControlName, int a_tabNumber, string a_listName)
		{
			return isInit => VBP.ActivateListForTab(a_listName, a_tabsControlName, a_tabNumber, isInit);
		}

		private void AddListControl()
		{
			var row = new Row();
			var cell = new Cell();

			if (List != null)
			{
				// A right is resolved only when one is configured; an unset right or a granted one
				// leaves the list in the cell.
				var right = CustomListToDisplay.Right.IsNullOrEmptyOrDefault() ? null : CustomListToDisplay.Right.GetValue(this);
                var rightsClient = ObjectBuilder.GetInstance<IRightsClient>();

                if (right != null && !rightsClient.CheckRights(right.Id))
				{
					// Dropping the list here makes later steps treat it as hidden.
					CustomListToDisplay = null;
					var label = new System.Web.UI.WebControls.Label { Text = Localization.AccessDeniedToViewTheList };
					cell.Controls.Add(label);
				}
				else
				{
					cell.Controls.Add(CustomListToDisplay);
				}
			}
			else
			{
				// With no List value at all, the cell gets a resource message instead of the list.
				var label = new System.Web.UI.WebControls.Label { Text = FormsWeb.NieOkreslonoListyJakaMaBycWyswietlana };
				cell.Controls.Add(label);
			}

			row.Cells.Add(cell);
			m_tbContentTable.Rows.Add(row);
		}

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var r = base.GetCtlTreeRecord(a_referencedPaths);
            // Values are passed as functions, so nothing is read unless FillCtlTree calls them.
            FillCtlTree(r, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { "List", () => List?.GetValue(this)?.Id },
                { "IsPreviewSwitchOn", () => IsPreviewSwitchOn },
                { "PreviewControlName", () => PreviewControlName?.GetValue(this) },
                { "PreviewForm", () => PreviewForm?.GetValue(this) },
            });
            return r;
        }
    }

    public static class ICustomListExtension
    {
	    /// <summary>
	    /// Starts from the list's parent, not the list itself, and returns the Form of the first
	    /// WebBaseControl ancestor, or null when there is none.
	    /// </summary>
	    public static WebMainForm GetParentForm(this List a_list)
	    {
	        Control current = a_list;
            while (current != null)
	        {
	            current = current.Parent;
	            if (current is WebBaseControl control)
	            {
	                return control.Form;
	            }
	        }

	        return null;
	    }
	}
}
