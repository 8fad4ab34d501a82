/*
 * Builds a titled, optionally collapsible container around the controls in its definition.
 * FillControlCollection creates MainPanel, fills the child controls, and in asynchronous mode
 * builds an UpdatePanelControl. It then adds the header and the body. The collapse state is
 * resolved from the posted hidden field, the stored user setting or the dynamic defaults.
 * OnPreRender adds the toggle link, and Render turns that state into CSS classes and the hidden
 * value. Several data-access properties fall back to ParentContainer when unset. VbpHiddenField
 * rewrites its ids so that a run of digits inside a matching prefix becomes "X".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.ValueProviders;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Enums;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.UserSettings;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Extensions;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.Framework;
using RentaRel.Framework.Formula.Validator;
using VTS2.Base.Data;
using RentaRel.VersionServer;
using System.Web;
using Table = RentaRel.BusinessPlatform.Forms.Web.Bootstrap.Table;
using IDataElement = RentaRel.archITekt.Core.Data.IDataElement;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    /// <summary>
    /// The base container to create containers
    /// </summary>
	[ControlDefinition(typeof(ContainerDefinition))]
	public abstract class WebBaseContainer : WebBootstrapContainer, IBaseContainer, IDataAccessContext
	{
		/// <summary>
		/// Always built in FillControlCollection, but it joins the control tree and becomes
		/// HeaderControl only when AddHeaderTable runs.
		/// </summary>
		protected Panel m_header;
		/// <summary>
		/// Carries the collapse state to and from the client. Render leaves "1" for expanded and
		/// "0" for collapsed, and ShoudBeCollapsed reads "0" as collapsed.
		/// </summary>
		protected VbpHiddenField m_hdColapsed = new VbpHiddenField();
		protected Literal m_containerTitle = new Literal();
		protected Table m_tbContentTable;
		protected bool? m_bIsForced;
		private string m_strAdditionalDataSource;
		private List<DataSourceInitializationInfo> m_liDataSourceInitializers;
		/// <summary>
		/// -1 means unset, so ParentElementID asks the parent container instead.
		/// </summary>
		private int m_parentElementId = -1;
		private IDataElement m_parentElement;
		/// <summary>
		/// Explicit collapse override; while null, ShoudBeCollapsed derives the state on each read.
		/// </summary>
		private bool? m_bShoudBeCollapsed;
        private UpdatePanelControl _hierarchyUpdatePanel;
        /// <summary>
        /// Lazy so each dynamic value is evaluated once, against this control, on its first read
        /// rather than in the constructor.
        /// </summary>
        private Lazy<bool> _computedCollapsible;
        private Lazy<bool> _computedIsCollapsed;

        /// <summary>
        /// The container that content the render only controls
        /// </summary>
        public WebControl BodyControl { get; protected set; }

        /// <summary>
        /// The complate definition from XML file that define this control
        /// </summary>
        public new ContainerDefinition Definition => (ContainerDefinition)base.Definition;

        /// <summary>
        /// When true, the children are wrapped in a Panel with class "portlet-wrapper" instead of a
        /// bare PlaceHolder.
        /// </summary>
        protected virtual bool AddContentWrapper => false;

        public bool ComputedCollapsible => _computedCollapsible.Value;

        public bool ComputedIsCollapsed => _computedIsCollapsed.Value;

        /// <summary>
        /// Used to know if the container is render
        /// </summary>
        public Control MainPanel { get; set; }

        /// <summary>
        /// Used to know if the container should render only the control contents
        /// </summary>
        public bool RenderContentOnly { get; set; }

        /// <summary>
        /// Set only in FillControlCollection and only when IsAsynchronous is true; otherwise it
        /// stays null.
        /// </summary>
        public UpdatePanelControl ContainerUpdatePanel { get; private set; }

        /// <summary>
        /// The update panel that does the refresh for this control
        /// </summary>
        public UpdatePanelControl HierarchyUpdatePanel => _hierarchyUpdatePanel ?? (_hierarchyUpdatePanel = ContainerUpdatePanel ?? ParentContainer?.HierarchyUpdatePanel);

        /// <summary>
        /// Used to render the container only after the first time, this decrease the time to open a page
        /// </summary>
        public bool RenderContentOnStart { get; set; }

		/// <summary>
		/// Used to execute a script after the container was refreshed
		/// </summary>
		public string AfterRefreshScript { get; set; }
        
        /// <summary>
        /// The header panel will be inside of the update panel if the value is true
        /// </summary>
        public bool AttachHeader { get; set; }
		
        /// <summary>
        /// If true the control will use the control framework refresh, if not an iFrame will be used
        /// </summary>
        public bool IsAsynchronous { get; set; }

		public string ComputedContainerStyle
		{
			get
			{
				// Evaluates the Styles dynamic value against this control, giving an empty string
				// when there is no value.
				return Styles.GetValueOrDefault<string>(this, string.Empty);
			}
		}


		/// <summary>
		/// The title of the container that could be compiled to make the label containers for the control(used for reports)
		/// </summary>
		public DynamicValue<string> Title { get; set; }

        /// <summary>
        /// If true the container will be collapsible and will store the state of the last user interaction
        /// </summary>
		public DynamicValue<bool> Collapsible { get; set; }


        /// <summary>
        /// If true the container will be collapsible and this the default value
        /// </summary>
        public DynamicValue<bool> IsCollapsed { get; set; }

		/// <summary>
		/// The tabulation order on the Container
		/// </summary>
		public int TabOrder { get; set; }

		/// <summary>
		/// The control placed inside BodyControl by AddContentTable; subclasses may replace the
		/// default content table.
		/// </summary>
		protected virtual Control ContentControl => m_tbContentTable;

        public virtual VersionId FileId
        {
            get;
            internal set;
        }

		public virtual IControlVisitor Visitor => null;

		public int ParentElementID
		{
			get
			{
				// Climbs the parent chain while the id is -1; the root returns -1 if nothing was
				// set.
				if (m_parentElementId == -1 && ParentContainer != null)
				{
					return ParentContainer.ParentElementID;
				}
				return m_parentElementId;
			}
			set => m_parentElementId = value;
		}

		public IDataElement ParentElement
		{
			get
			{
				// Same parent fallback as ParentElementID, ending in null at the root.
				if (m_parentElement == null && ParentContainer != null)
				{
					return ParentContainer.ParentElement;
				}
				return m_parentElement;
			}
			set => m_parentElement = value;
		}

		public override string ValidClientId => ClientID;

		public virtual List<DataSourceInitializationInfo> DataSourceInitializers
		{
			get
			{
				// Created on first read, so callers can add to it without a null check.
				return m_liDataSourceInitializers ??
					(m_liDataSourceInitializers = new List<DataSourceInitializationInfo>());
			}
		}

		public List<DataSourceInitializationInfo> CompleteDataSourceInitializers
		{
			get
			{
				// A new list on each read, with the ancestors' initializers first and this
				// container's own last.
				List<DataSourceInitializationInfo> liResult =
					new List<DataSourceInitializationInfo>();
				if (ParentContainer != null)
					liResult.AddRange(ParentContainer.CompleteDataSourceInitializers);
				liResult.AddRange(DataSourceInitializers);
				return liResult;
			}
		}

		public virtual string AdditionalDataSource
		{
			get
			{
				// Caches the parent's value on first read; a null parent value is not cached and
				// is asked for again next time.
				return m_strAdditionalDataSource ??
					(m_strAdditionalDataSource = ParentContainer.AdditionalDataSource);
			}
		}

		public virtual bool? IsForced
		{
			get
			{
				// Not cached: while unset, each read asks the parent again.
				if (m_bIsForced == null)
					return ParentContainer.IsForced;
				return m_bIsForced;
			}
			set => m_bIsForced = value;
		}

		internal Table InnerTable => m_tbContentTable;

		public bool ShoudBeCollapsed
		{
			get
			{
				// Precedence is the explicit value, then the default-collapsed state on the form's
				// first load, then the posted field. For example, a postback with the field at "1"
				// and no override gives false.
				if (m_bShoudBeCollapsed.HasValue) return m_bShoudBeCollapsed.Value;
				if (Form.FirstTime == true && ComputedCollapsible && ComputedIsCollapsed) return true;
				return m_hdColapsed.Value == "0";
			}
			set => m_bShoudBeCollapsed = value;
		}

		public Panel HeaderControl { get; private set; }

		public Control FooterControl { get; set; } = new Panel { CssClass = "portlet-footer" };

		public Panel ToolsPanel { get; } = new Panel { CssClass = "tools" };

		public bool RefreshActionPanel { get; set; }

		protected WebBaseContainer(ContainerDefinition a_boContainer)
			: base(a_boContainer)
		{
			RenderContentOnStart = a_boContainer.RenderContentOnStart;
			AfterRefreshScript = a_boContainer.AfterRefreshScript;

			Collapsible = a_boContainer.Collapsible;
			IsCollapsed = a_boContainer.IsCollapsed;
			Title = a_boContainer.Title;
			TabOrder = a_boContainer.TabOrder;
			IsReadOnly = a_boContainer.IsReadOnly;
			IsAsynchronous = a_boContainer.IsAsynchronous;
			AttachHeader = a_boContainer.AttachHeader;
            RefreshActionPanel = a_boContainer.RefreshActionPanel;

			m_tbContentTable = new Table();
		    // Evaluation is deferred to the first read of ComputedCollapsible or
		    // ComputedIsCollapsed.
		    _computedCollapsible = new Lazy<bool>(() => Collapsible.GetValueOrDefault(this, false));
		    _computedIsCollapsed = new Lazy<bool>(() => IsCollapsed.GetValueOrDefault(this, false));
		}

        protected override void OnLoad(EventArgs a_e)
		{
			base.OnLoad(a_e);

			// Forced visible on every load, whatever state the control had before.
			Visible = true;

			// A non-constant Styles value clears CssClass.
			if (Styles != null && !(Styles is ConstantValue<string>))
			{
				CssClass = string.Empty;
			}
		}

		protected override void FillControlCollection()
		{
			// MainPanel must exist before FillControls and the header and body steps, since they
			// all add into it.
			MainPanel = AddContentWrapper ? (Control)new Panel { CssClass = "portlet-wrapper" } : new PlaceHolder();
			Controls.Add(MainPanel);

			FillControls(Definition.Controls);

			if (IsAsynchronous)
			{
			    ContainerUpdatePanel = new UpdatePanelControl
			    {
			        AttachHeader = AttachHeader,
			        PostOnlyInnerContent = false,
			        RenderContentOnStart = RenderContentOnStart,
			        RefreshActionPanel = RefreshActionPanel
			    };
			    // Each refresh of the panel re-enables submitting after a 20 ms timeout.
			    ContainerUpdatePanel.Controls.Add(new LiteralControl("<script type=\"text/javascript\">$(function(){setTimeout(QUAVAZO.Utility.EnableSubmit, 20);});</script>"));

                // For example, with AfterRefreshScript "foo();" the result is
                // "(function(){$('#id').ready(SetMarkDirtyEvent);foo();})()". The trailing
                // semicolons are trimmed because the wrapper appends its own.
                var script = new StringBuilder($"$('#{ClientID}').ready(SetMarkDirtyEvent);");
				if (!string.IsNullOrEmpty(AfterRefreshScript))
				{
					script.Append(AfterRefreshScript.TrimEnd(';'));
				}
				ContainerUpdatePanel.AfterRefresh = $"(function(){{{script};}})()";
			}

            // The header holds a span with the title literal; its view state is off because the
            // title is recomputed in Render.
            m_header = new Panel
            {
                CssClass = "portlet-title",
                Controls = { new HtmlGenericControl("span") { Controls = { m_containerTitle } } },
                EnableViewState = false
            };
			m_containerTitle.EnableViewState = false;
			m_hdColapsed.EnableViewState = false;
			// A header is shown only for a collapsible container, a non-empty title, or a list
			// whose add button goes at both locations.
			if (ComputedCollapsible || !DynamicValue.IsNullOrEmpty(Title) || (Definition is ListDefinition listDefinition && listDefinition.AddButtonLocation == AddButtonLocations.Both))
			{
				AddHeaderTable();
			}
			AddContentTable();
		}

        protected virtual void AddHeaderTable()
        {
            HeaderControl = m_header;
            MainPanel.Controls.Add(m_header);
            HeaderControl.Controls.Add(ToolsPanel);
        }

        /// <summary>
        /// In asynchronous mode the update panel itself is the body, so a refresh replaces the
        /// content wrapped in it.
        /// </summary>
        protected virtual void AddContentTable()
		{
			if (IsAsynchronous)
			{
				BodyControl = ContainerUpdatePanel;
				ContainerUpdatePanel.Controls.Add(ContentControl);
				MainPanel.Controls.Add(BodyControl);
				// When this postback targets this container's update panel, the page is flagged as
				// an asynchronous request.
				if (BaseControlImplementation.IsMyPostBack(ContainerUpdatePanel.ClientID))
				{
					(Page as IVbpBasePage).IsAsynchronous = true;
				}
			}
			else
			{
				// The submit buttons need a visual parent set, to fix that we add a div
				BodyControl = new Panel { Controls = { ContentControl } };
				MainPanel.Controls.Add(BodyControl);
			}
		}

        protected void AddCollapseFunction()
        {
            // The hash of the form version id joined with ClientID, in hex, identifies this
            // container both in the markup and as the user-settings key.
            var strHash = (Form.FormVersion.Id + ClientID).GetHashCode().ToString("X");
            Attributes["data-hash"] = strHash;
            // "0" marks a container collapsed by default and "1" one expanded by default, the same
            // coding as the hidden field.
            Attributes["data-default"] = ComputedIsCollapsed ? "0" : "1";
            CssClass = CssClass + " collapsible";

            // The body gets "collapse" here; Render adds "show" when it should appear expanded.
            BodyControl.CssClass += " collapse";
			m_header.Controls.Add(m_hdColapsed);
			string strValue = null;
            try
            {
                var objUserSettings = ObjectBuilder.GetInstance<UserSettings>();
                // A value posted in this request wins over the stored user setting.
                strValue = Page.Request.Params[m_hdColapsed.UniqueID] ?? objUserSettings.GetData(strHash);
            }
            catch (HttpRequestValidationException)
            {
                // Dangerous request
            }

            // Only "1" or "True" means expanded; any other stored or posted text collapses the
            // container.
            if (strValue != null)
				ShoudBeCollapsed = !(strValue == "1" || strValue == "True");

			// Writes "True" or "False"; Render later replaces this with "1" or "0".
			m_hdColapsed.Value = (!ShoudBeCollapsed).ToString(CultureInfo.InvariantCulture);

			// The toggle link shows a down chevron when collapsed and an up chevron when expanded.
			// It points at the body and tells the client handler which hidden input to update.
			var objLinkFilter = new HtmlLink();
            objLinkFilter.Attributes.Add("data-bs-toggle", "collapse");
            objLinkFilter.Attributes.Add("href", "#" + BodyControl.ClientID);
            objLinkFilter.Attributes.Add("role", "button");
            objLinkFilter.Attributes.Add("aria-expanded", "false");
            objLinkFilter.Attributes.Add("aria-controls", BodyControl.ClientID);
			objLinkFilter.Attributes.Add("class", ShoudBeCollapsed ? "k-icon k-i-arrow-chevron-down" : "k-icon k-i-arrow-chevron-up");
			objLinkFilter.Style.Add("cursor", "pointer");
			objLinkFilter.Attributes.Add("onclick", "VBP.ToggleContainer(this)");
			objLinkFilter.Attributes.Add("data-input", m_hdColapsed.ClientID);
            objLinkFilter.Attributes.Add("data-target", "#" + BodyControl.ClientID);
			ToolsPanel.Controls.Add(objLinkFilter);
		}

		/// <summary>
		/// The collapse setup runs here, after the body and header exist and their ClientIDs are
		/// available.
		/// </summary>
		protected override void OnPreRender(EventArgs a_e)
		{
			base.OnPreRender(a_e);
			if (ComputedCollapsible)
			{
				AddCollapseFunction();
			}
			// The footer is added only when something has been put into it.
			if (FooterControl.Controls.Count > 0)
			{
				MainPanel.Controls.Add(FooterControl);
			}
		}

		protected override void Render(HtmlTextWriter a_writer)
		{
			// Gives the body the default portlet classes before the collapse classes are applied.
			StylesHelper.CorrectControlStyle(BodyControl,
				StylesHelper.DefaultClasses.Portlet | StylesHelper.DefaultClasses.PortletBody);

            if (ComputedCollapsible)
			{
				// Keeps the hidden value in "0"/"1" form for the next postback, whatever form
				// AddCollapseFunction wrote.
				if (ShoudBeCollapsed)
				{
					m_hdColapsed.Value = "0";
				}
				else
				{
				    CssClass = CssClass + " expanded";
                    BodyControl.CssClass += " show";
					m_hdColapsed.Value = "1";
				}
			}

			if (ShoudlRender)
			{
				// The title is evaluated only when the control will render, in the context of the
				// current control's configuration.
				this.ComputeWithCurrentControl(this.Configuration, (() =>
				{
					m_containerTitle.Text = Title.GetValueOrDefault<string>(this, string.Empty);
				}));
			}

			base.Render(a_writer);
		}

		internal void DisableRendering()
		{
			// Clears the render flags on every WebBaseControl nested at any depth under the update
			// panel.
			DisableRendering(ContainerUpdatePanel);
		}

		private void DisableRendering(Control a_control)
		{
			foreach (Control control in a_control.Controls)
			{
				var objWebContainer = control as WebBaseControl;
				if (objWebContainer != null)
				{
					objWebContainer.ShoudlRender = false;
					objWebContainer.WasPartialRendered = false;
				}
				// Recurses into every child, including non-WebBaseControl ones, so deeper
				// descendants are reached too.
				DisableRendering(control);
			}
		}

		protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
		{
			var record = base.GetCtlTreeRecord(a_referencedPaths);

			// Each entry is a delegate, so a property value is read only when FillCtlTree calls
			// it.
			FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
				{"RenderContentOnStart",() => RenderContentOnStart},
				{"AfterRefreshScript",() => AfterRefreshScript},
                {"Collapsible",() => Collapsible?.GetValue(this)},
				{"IsCollapsed",() => IsCollapsed?.GetValue(this)},
				{"IsReadOnly",() => (IsReadOnly.IsNullOrEmpty() ? null :  IsReadOnly.GetValue(this).ToString()) }, // ENUM
				{"Title",() => Title?.GetValue(this)},
				{"TabOrder",() => TabOrder},
				{"IsAsynchronous",() => IsAsynchronous},
				{"RefreshActionPanel",() => RefreshActionPanel},
                {"AttachHeader",() => AttachHeader}

			});
			return record;
		}

		public override void Dispose()
		{
			// Disposes the header parts and footer this container created, whether or not they
			// were added to the tree.
			m_header?.Dispose();
			m_hdColapsed?.Dispose();
			m_containerTitle?.Dispose();
			FooterControl?.Dispose();
			base.Dispose();
		}
    }

    /// <summary>
    /// A hidden field whose ClientID and UniqueID replace the first run of digits after a matching
    /// prefix with "X". For example, "m_C12_345_hd" becomes "m_C12_X_hd".
    /// </summary>
    public class VbpHiddenField : HiddenField
    {
        /// <summary>
        /// Group 1 keeps "m", a separator, "C", its digits and a separator; the digits after that
        /// are dropped and group 2 keeps the rest.
        /// </summary>
        private static readonly Regex Regex = new Regex("^(m[_:$]C\\d+[_:$])\\d+(.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private const string ReplaceString = "$1X$2";

        /// <summary>
        /// A null base id becomes an empty string before matching; ids that do not match are
        /// returned unchanged.
        /// </summary>
        public override string ClientID => Regex.Replace(base.ClientID ?? string.Empty, ReplaceString);

        public override string UniqueID => Regex.Replace(base.UniqueID ?? string.Empty, ReplaceString);
    }
}
