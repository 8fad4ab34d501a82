/*
 * Builds a tab strip. Each TabPage pairs a Tab body holding one WebPortlet with a TabButton
 * rendered as an li element. TabPages collects pages, numbers them by list position and, in
 * OnLoad, emits a ul of buttons followed by the tab bodies. SelectTab marks the button whose Index
 * matches, which receives the "k-state-active" class at render. In async loading mode the portlet
 * renders at start only for the selected tab; other tabs carry the update panel's client id in
 * data-async-panel and render no content. SetDisplay hides elements through CSS, while
 * SetVisibility drops them from server rendering.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using ControlDefinitions;

    using Common.Navigation;
    using Common.Web;
    using Attributes;
    using Bootstrap;

    using Guts.CustomEventsFramework;

    using Utility;

    [ControlDefinition(typeof(TabDefinition))]
    public class Tab : WebBaseContainer, ITabElement
    {
        public string Text { get; set; }
        public WebPortlet Container { get; private set; }
        public bool Display { get; set; }
        public TabPage TabPage { get; set; }
        public int Index { get; set; }

        public Tab(TabDefinition tabDefinition) : base(tabDefinition)
        {
            // Tabs start displayed.
            Display = true;
            Text = tabDefinition.Text;
        }

        protected override void FillControlCollection()
        {
            base.FillControlCollection();
            // Puts Container alone in one row and cell of the content table, relying on
            // AddBaseControl having set it already.
            m_tbContentTable.Rows.Add(new Row() { Cells = { new Cell() { Controls = { Container } } } });
        }

        public override void AddBaseControl(WebBaseControl baseControl)
        {
            // Only WebPortlet children are accepted, since the cast throws for any other type. A
            // later call replaces Container, while ControlsOnContainer keeps every child added.
            Container = (WebPortlet)baseControl;
            Container.ParentContainer = this;
            ControlsOnContainer.Add(baseControl);
            // TabPage must already be linked, which the TabPage constructor does, before a child
            // is added.
            if (TabPage.TabControl.TabsLoadingMode == ControlInterfaces.TabsLoadingMode.Async)
            {
                Container.IsAsynchronous = true;
            }
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            if (Container.IsAsynchronous)
            {
                // Only the selected tab's panel renders its content on the first response.
                Container.ContainerUpdatePanel.RenderContentOnStart = TabPage.Button.IsSelected;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {

            if (Container.IsAsynchronous)
            {
                // Client script uses this attribute to find the panel to load later.
                this.Attributes["data-async-panel"] = this.Container.ContainerUpdatePanel.ClientID;
                if (!Container.ContainerUpdatePanel.RenderContentOnStart)
                {
                    // Unselected async tabs emit no portlet content on this response.
                    Container.DisableRendering();
                }
            }

            StylesHelper.CorrectControlStyle(this);
            base.Render(writer);
        }
    }

    public class TabButton : WebControl, ITabElement
    {
        public bool IsSelected { get; set; }
        public List<string> CssClasses { get; } = new List<string>();
        public TabPage TabPage { get; set; }
        public bool Display
        {
            // This returns true when no display style is set; the setter sets one only to hide the
            // button.
            get { return Style[HtmlTextWriterStyle.Display] == null; }
            set
            {
                if (value)
                {
                    Style.Remove(HtmlTextWriterStyle.Display);
                }
                else
                {
                    Style[HtmlTextWriterStyle.Display] = "none";
                }
            }
        }
        public int Index { get; set; }

        private readonly LiteralControl _title;

        public TabButton() : base(HtmlTextWriterTag.Li) { _title = new LiteralControl(); }

        protected override void OnInit(EventArgs e)
        {
            // Turned off before the base OnInit, so attributes, style and classes are not kept in
            // view state and must be reapplied on every request.
            EnableViewState = false;
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The li carries its index so client script can match it to its tab.
            this.Attributes["data-index"] = Index.ToString();
            RegisterCustomEvents();
            RegisterCustomAttributes();
        }

        protected override void CreateChildControls()
        {
            // The title literal is added only when the tab has text; otherwise SetTitle has no
            // visible effect.
            if (!string.IsNullOrEmpty(TabPage.Tab.Text))
            {
                this.Controls.Add(_title);
            }
        }

        

        protected override void Render(HtmlTextWriter writer)
        {
            if (IsSelected)
            {
                // CssClass is rebuilt from CssClasses here, so any CssClass assigned directly is
                // replaced.
                CssClasses.Add("k-state-active");
            }

            CssClass = string.Join(" ", CssClasses);
            StylesHelper.CorrectControlStyle(this, typeof(TabPage));
            base.Render(writer);
        }

        internal void AddValidationPanel()
        {
            CssClasses.Add("a-validation-error");
        }

        internal static string GetCorrectPath(Page currentPage, string iconPath)
        {
            if (currentPage.Request.ApplicationPath == null) return string.Empty;

            return iconPath.Contains(currentPage.Request.ApplicationPath)
                ? iconPath.Substring(iconPath.IndexOf(currentPage.Request.ApplicationPath, StringComparison.Ordinal))
                : currentPage.Request.ApplicationPath + iconPath;
        }

        private void RegisterCustomEvents()
        {
            // Handlers with the same lowercased name are chained: two onclick scripts a() and b()
            // render as "a(); b()".
            TabPage.TabControl.CustomEvents.ForEach(@event =>
            {
                var name = @event.Name.ToLower();
                if (this.Attributes[name] != null)
                {
                    this.Attributes[name] += "; " + @event.JavaScript;
                }
                else
                {
                    this.Attributes[name] = @event.JavaScript;
                }
            });
        }

        private void RegisterCustomAttributes()
        {
            TabPage.TabControl.CustomAttributes.ForEach(delegate(KeyValuePair<string, string> attribute)
            {
                this.Attributes.Add(attribute.Key, attribute.Value);
            });
        }

        public void SetTitle(string text)
        {
            _title.Text = text;
        }

        public void SetTooltip(string text)
        {
            // The tooltip text is HTML-encoded before it is stored as the title attribute.
            Attributes["title"] = HttpUtility.HtmlEncode(text);
        }

        public void SetIcon(string iconUrl)
        {
            if (!string.IsNullOrEmpty(iconUrl))
            {
                // The URL is decrypted, resolved against the application (so "~/" paths work),
                // then encrypted again. Inserting it at index 0 places the icon before the title.
                Controls.AddAt(0, new Image { ImageUrl = Framework.Mvc.Security.UrlEncryptor.EncryptUrl(Page.ResolveUrl(Framework.Mvc.Security.UrlEncryptor.DecryptUrl(iconUrl))) });
            }
        }
    }

    public class TabPages : WebControl
    {
        private readonly List<TabPage> _pages = new List<TabPage>();
        public IEnumerable<TabPage> Pages { get { return _pages; } }
        public IEnumerable<Tab> Tabs { get { return _pages.Select(x => x.Tab); } }
        public IEnumerable<TabButton> Buttons { get { return _pages.Select(x => x.Button); } }

        /// <summary>
        /// Its client id is written to the ul's data-input attribute for client script.
        /// </summary>
        private readonly HiddenField _hiddenField;

        public TabPages(HiddenField hiddenField)
        {
            _hiddenField = hiddenField;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Markup is assembled in OnLoad, so only pages added before OnLoad appear.
            WebControl tabList = new WebControl(HtmlTextWriterTag.Ul);
            tabList.Attributes["data-input"] = _hiddenField.ClientID;
            Buttons.ToList().ForEach(tabList.Controls.Add);
            Controls.Add(tabList);
            _pages.ForEach(x => Controls.Add(x.Tab));
        }

        /// <summary>
        /// Both tag overrides are empty, so this control emits no element of its own, only its
        /// children.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        public void AddPage(TabPage tabPage)
        {
            _pages.Add(tabPage);
            // The index is the page's list position: the third page gets 2. If the same page is
            // added twice, it keeps its first position.
            tabPage.Index = _pages.IndexOf(tabPage);
        }

        public void SelectTab(int index)
        {
            foreach (var page in Pages)
            {
                // Every other button is deselected. An index with no match leaves no tab selected.
                page.Button.IsSelected = page.Button.Index == index;
            }
        }

        public void SetDisplay(bool visible)
        {
            _pages.ForEach(x => x.SetDisplay(visible));
        }
    }

    public class TabPage
    {
        public Tab Tab { get; }
        public TabButton Button { get; }
        public WebTabControl TabControl { get; private set; }
        public Func<DisplayMode> DisplayMode { get; private set; }

        public int Index
        {
            // Write-only, so the button and the tab always receive the same index.
            set { Button.Index = Tab.Index = value; }
        }

        public TabPage(Tab tab, WebTabControl tabs, Func<DisplayMode> displayModeFunction)
        {
            Tab = tab;
            // Back-links let the Tab and the TabButton reach the owning TabControl.
            Tab.TabPage = this;
            Button = new TabButton { TabPage = this };
            TabControl = tabs;
            DisplayMode = displayModeFunction;
        }

        /// <summary>
        /// Hides through display:none on the button, so the element is still rendered.
        /// </summary>
        internal void SetDisplay(bool isVisible)
        {
            Tab.Display = isVisible;
            if (Button != null)
            {
                Button.Display = isVisible;
            }
        }

        /// <summary>
        /// Uses server Visible, so the tab and button are not rendered at all.
        /// </summary>
        internal void SetVisibility(bool isVisible)
        {
            Tab.Visible = isVisible;
            if (Button != null)
            {
                Button.Visible = isVisible;
            }
        }

        internal void SetStyle(string styles)
        {
            if (!string.IsNullOrEmpty(styles))
            {
                // The style string is appended to the tab's class and added as one entry to the
                // button's class list.
                Tab.CssClass = Tab.CssClass + " " + styles;
                Button.CssClasses.Add(styles);
                StylesHelper.CorrectControlStyle(Tab, typeof(TabPage));
            }
        }
    }
}
