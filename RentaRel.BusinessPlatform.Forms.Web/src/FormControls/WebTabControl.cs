/*
 * Renders a set of tabs as a client-side tab strip and keeps the selected tab index in a hidden
 * field that travels with each postback. FillControlCollection creates the hidden field and the
 * TabPages bound to it, and AddBaseControl then wraps each child Tab in a TabPage, so children can
 * only be added after that step. OnLoad restores saved tab state, and validation errors mark the
 * buttons of the failing tab and of every enclosing tab. Pre-render sets the selection, titles,
 * styles, icons and tooltips, and Render then makes sure a visible tab is selected.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Guts.CustomEventsFramework;

	using RentaRel.BusinessPlatform.Common.Attributes;
	using RentaRel.BusinessPlatform.Common.DynamicValues;
	using RentaRel.BusinessPlatform.Common.Navigation;
	using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
	using RentaRel.BusinessPlatform.Common.Web.Utility;
	using RentaRel.BusinessPlatform.Forms.Attributes;
	using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
	using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
	using RentaRel.BusinessPlatform.Forms.Web.State;
	using RentaRel.BusinessPlatform.Forms.Web.Utility;
	using VTS2.Base.Data;
	using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
	using RentaRel.BusinessPlatform.Forms.Web.Validation;

	[ControlDefinition(typeof(TabsDefinition))]
	public class WebTabControl : WebBaseContainer, ITabControl
	{
	    /// <summary>
	    /// Reading ActualState first copies the current StartingTab into this object, so saved
	    /// state carries the selected tab.
	    /// </summary>
	    private TabState _actualState = new TabState();
        /// <summary>
        /// Posted back with the page, so the selected tab index survives round trips.
        /// </summary>
        private readonly HiddenField _hdCheckedTab = new HiddenField();
		private readonly Panel _body = new Panel(); 

	    protected override Control ContentControl
		{
			get { return _body; }
		}

		public TabsLoadingMode TabsLoadingMode { get; set; }

		public TabModes TabMode { get; set; }

        public WebTabControl(TabsDefinition tabsDefinition) : base(tabsDefinition)
		{
			if (tabsDefinition.CustomEvents != null)
			{
				CustomEvents.AddRange(tabsDefinition.CustomEvents);
			}

		    // Texts and icons default to empty maps; tooltips and styles are kept as the
		    // definition gives them.
		    ButtonTexts = tabsDefinition.ButtonTexts ?? new Dictionary<string, DynamicValue<string>>();
			ButtonTooltips = tabsDefinition.ButtonTooltips;
			ListLoadingMode = tabsDefinition.ListLoadingMode;
		    ButtonStyles = tabsDefinition.ButtonStyles;
		    ButtonIcons = tabsDefinition.ButtonIcons ?? new Dictionary<string, Guid?>();
            TabsLoadingMode = tabsDefinition.TabsLoadingMode;
            TabMode = tabsDefinition.TabMode.GetCorrectValue();
        }

		public Dictionary<string, DynamicValue<string>> ButtonTexts { get; set; }
        public Dictionary<string, DynamicValue<string>> ButtonTooltips { get; set; }
	    public Dictionary<string, DynamicValue<string>> ButtonStyles { get; set; }
	    public Dictionary<string, Guid?> ButtonIcons { get; set; }
		public ListLoadingMode ListLoadingMode { get; set; }

		public TabState ActualState
		{
			get
			{
				_actualState.StartingTab = StartingTab;
				return _actualState;
			}
			set
			{
				_actualState = value;
				StartingTab = _actualState.StartingTab;
			}
		}

		/// <summary>
		/// StartingTab set to number (gap) of selected tabpage. 0 - refer to first tab 
		/// </summary>
		public int StartingTab
		{
			get
			{
                int result;
				// An empty or non-numeric field reads as 1.
				return !int.TryParse(_hdCheckedTab.Value, out result) ? 1 : result;
			}
			set
			{
				_hdCheckedTab.Value = value.ToString();
			}
		}

		public string HiddenFieldId
		{
			get { return _hdCheckedTab.ClientID; }
		}

	    public TabPages TabPages { get; private set; }
		public override string ValidClientId
		{
			get { return _body.ClientID; }
		}

	    public override void AddBaseControl(WebBaseControl baseControl)
		{
            // Children must be Tab controls, since the cast throws for anything else; the display
            // mode is passed as a function, so each page reads the current mode rather than the
            // mode at this moment.
            var tab = (Tab)baseControl;

            TabPages.AddPage(new TabPage(tab, this, () => ControlDisplayMode));
            baseControl.ParentContainer = this;
            ControlsOnContainer.Add(baseControl);
		}

		protected override void OnInit(EventArgs e)
		{
            Form.ConnectClientTab(this);
			RegisterScript += RegisterClientTabScripts;
            Form.DataValidationCompleted += FormOnDataValidationCompleted;
			base.OnInit(e);
		}

	    private void FormOnDataValidationCompleted(object sender, DataValidatedEventArgs dataValidatedEventArgs)
        {
            var tabs = TabPages.Tabs.ToList();

            // Only errors raised by controls whose own tab belongs to this strip are handled here.
            var errorsInThisTabPanel = dataValidatedEventArgs.ErrorList.Where(error => tabs.Contains(error.CallingControl.ParentTab)).ToList();

            if (errorsInThisTabPanel.Count == 0)
                return;

            errorsInThisTabPanel.ForEach(error => error.CallingControl.ParentTab.TabPage.Button.AddValidationPanel());

            // Marks the tab that holds this strip and then each enclosing tab in turn, so an error
            // deep in nested tabs shows on every level above it.
            PropagateErrorInfo(ParentTab);
        }

        private static void PropagateErrorInfo(Tab tab)
        {
            if (tab == null)
                return;

            tab.TabPage.Button.AddValidationPanel();

            PropagateErrorInfo(tab.ParentTab);
        }

		/// <summary>
		/// F5: Odtworzenie stanu w przypadku F5
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
            // Saved state replaces the current one only when an entry exists for this ClientID and
            // is not null.
            if (Form.FormContainer.State.TabStates.ContainsKey(ClientID) && Form.FormContainer.State.TabStates[ClientID] != null)
				ActualState = Form.FormContainer.State.TabStates[ClientID];
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (!TabPages.Buttons.Any()) return;

			SetTabsVisible();
		}

		protected override void SetControlVisibility()
		{
			base.SetControlVisibility();
		    TabPages.Tabs.ToList().ForEach(control => FormControlUtility.SetControlVisibility(control.ControlHidingMode, control, control));
		}

		public override void Page_PreRenderComplete(object sender, EventArgs e)
		{
			base.Page_PreRenderComplete(sender, e);
		    // Only visible tabs are styled; a configured text replaces the tab's own text, and a
		    // tooltip is set only when it evaluates to a non-empty string.
		    foreach (var tabPage in TabPages.Pages.Where(page => page.Tab.Visible))
		    {
		        tabPage.Button.SetTitle(GetText(tabPage.Tab));
		        tabPage.SetStyle(GetStyle(tabPage.Tab));
		        tabPage.Button.SetIcon(GetIcon(tabPage.Tab));
		        if (ButtonTooltips.ContainsKey(tabPage.Tab.Name))
		        {
		            var tooltip = ButtonTooltips[tabPage.Tab.Name].GetValue(this);
		            if (!string.IsNullOrEmpty(tooltip))
		            {
		                tabPage.Button.SetTooltip(tooltip);
		            }
		        }
		    }
		}

        private void EnsureCorrectTabIsVisible()
        {
            // When no button is both selected and visible, the first visible one is selected; with
            // no visible button, nothing changes.
            if (TabPages.Buttons.Any(x => x.IsSelected && x.Visible))
                return;

            var visibleButton = TabPages.Buttons.FirstOrDefault(x => x.Visible);
            if (visibleButton != null)
                visibleButton.IsSelected = true;
        }

        protected override void Render(HtmlTextWriter a_writer)
        {
            EnsureCorrectTabIsVisible();
            base.Render(a_writer);
        }

		protected override void FillControlCollection()
        {
            _body.Controls.Add(_hdCheckedTab);
            TabPages = new TabPages(_hdCheckedTab);
            _body.Controls.Add(TabPages);

            base.FillControlCollection();
        }

		private string GetText(Tab tab)
		{
            DynamicValue<string> text;
		    return !ButtonTexts.TryGetValue(tab.Name, out text) ? tab.Text : text.GetValue(this);
		}

	    private string GetStyle(IBaseControl tab)
        {
            DynamicValue<string> style;
            return !ButtonStyles.TryGetValue(tab.Name, out style) ? string.Empty : style.GetValueOrDefault(this, string.Empty);
        }

	    private string GetIcon(IBaseControl tab)
	    {
            Guid? id;
            // No entry, or an entry with no Guid, gives null instead of an image path.
            if (!ButtonIcons.TryGetValue(tab.Name, out id) || !id.HasValue)
                return null;

	        return WebUtility.GetVirtualPathForImageId(id.Value);
	    }

	    private void RegisterClientTabScripts()
	    {
            var tabOptions = new Dictionary<string, object>();
            // The top position sends no option; any other mode sends its name in lower case as
            // tabPosition.
            if (this.TabMode != TabModes.Top)
            {
                tabOptions["tabPosition"] = this.TabMode.ToString().ToLower();
            }

            // The script targets the body panel's client id, the same id ValidClientId returns.
            Controls.Add(new LiteralControl(
                $"<script>$('#{ValidClientId}').tabStrip({KendoBaseControl.SerializeToJson(tabOptions)});</script>"));
	    }

        private void SetTabsVisible()
        {
            TabPages.SetDisplay(true);
            int checkedTab;
            // Unlike StartingTab, a missing, non-numeric or negative value falls back to 0 here,
            // and SelectTab writes the chosen index back to the hidden field.
            if (!int.TryParse(_hdCheckedTab.Value, out checkedTab) || checkedTab < 0)
                checkedTab = 0;

            SelectTab(checkedTab);
        }

        private void SelectTab(int index)
        {
            TabPages.SelectTab(index);

            _hdCheckedTab.Value = index.ToString();
        }

		internal int GetTabindex(Tab tab)
		{
		    // Returns the tab's zero-based position among the pages, or -1 for a tab that is not
		    // on this strip.
		    return TabPages.Pages.Select(tabPage => tabPage.Tab).ToList().IndexOf(tab);
		}

		internal void OnSetVisibility(Tab tab, bool isVisible, HidingMode hidingMode)
		{
		    var tabPage = tab.TabPage;
			// Stub hiding goes through SetDisplay, and any other mode goes through SetVisibility.
			if (hidingMode == HidingMode.Stub)
                tabPage.SetDisplay(isVisible);
			else
                tabPage.SetVisibility(isVisible);
		}

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var r = base.GetCtlTreeRecord(a_referencedPaths);
            // Enum values are recorded as their names.
            FillCtlTree(r, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { "TabMode", () => TabMode.ToString() },
                { "ListLoadingMode", () => ListLoadingMode.ToString() },
                { "TabsLoadingMode", () => TabsLoadingMode.ToString() },
            });
            return r;
        }
    }
}
