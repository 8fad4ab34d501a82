/*
 * Serves as the abstract base for web form controls built from a ControlDefinition. It places each
 * control in a container tree and works out its visibility, read-only mode and visual state across
 * the ASP.NET page lifecycle. The constructor copies layout and visibility settings from the
 * definition. OnInit registers the control with the root form, builds its children and applies the
 * parent's visitor. OnPreRender hooks PreRenderComplete, where visibility, read-only mode, state
 * and styles are settled, and view state carries render and enable flags to the next request. Most
 * context such as form, tab, sub-form, data access and configuration is resolved by walking
 * ParentContainer, and the control doubles as a formula context exposing a CTL data tree and form
 * services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common;
using StringSerialization = RentaRel.Framework.Web.Core.StringSerialization;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Extensions;
using RentaRel.BusinessPlatform.Common.Formula;
using RentaRel.BusinessPlatform.Common.Formula.Extensions;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web.Expressions;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility.Extensions;
using RentaRel.BusinessPlatform.DataModule.Provider;
using RentaRel.BusinessPlatform.Forms;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Controls;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.DataAccess.Results;
using RentaRel.BusinessPlatform.Forms.DataAccess.Results.Exceptions;
using RentaRel.BusinessPlatform.Forms.DataAccess.Utility.Config;
using RentaRel.BusinessPlatform.Forms.ExpressionLanguage.Defs.BuiltInDef.Abstract;
using RentaRel.BusinessPlatform.Forms.plugins;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Errors;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Utility.Extenstions;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
using RentaRel.Framework.Formula;
using ObjectBuilder = RentaRel.Framework.ObjectBuilder;
using VT.BizComponents.Utilities.Forms;
using VTS2.Base;
using VTS2.Base.DataModel;
using VTS2.Base.Formulas.Extensions;
using VTS2.Base.Logging;
using VTS2.Base.Data;
using VTS2.Base.Expression;
using VTS2.Base.Utilities;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    /// <summary>
    /// Besides rendering as a Panel, the class answers formula, expression, parameter, CTL-tree,
    /// data-record and service lookups, so a formula evaluated against a control sees that
    /// control's own settings and its form's context.
    /// </summary>
    [ControlDefinition(typeof(ControlDefinition))]
    [DebuggerDisplay("{DebuggerDisplay}")]
    public abstract class WebBaseControl : Panel, IDynamicContextId, IPartialRender, IHandlerControlAssignments, IEvents,
        Forms.ControlInterfaces.IWebBaseControlRt, ICell, Common.DynamicValues.IFormulaValueContext, Common.DynamicValues.IExpressionValueContext, IFormParametersContainer,
        ICtlTreeGetter, IMainDataRecordProvider, IServiceProvider
    {
        #region Fields

        /// <summary>
        /// Root form cache, filled lazily from ParentContainer.Form on first access to Form; it is
        /// not cleared when ParentContainer changes.
        /// </summary>
        private WebMainForm m_ctlRoot;
        /// <summary>
        /// Cache of the nearest enclosing Tab, filled only through the parent's ParentTab; a parent
        /// that is itself a Tab is returned directly without being cached.
        /// </summary>
        private Tab m_tabs;
        private Forms.Web.FormControls.WebSubFormControl m_subForm;
        protected WebBaseContainer m_ctlParentContainer;
        internal delegate void RegisterScriptIncludes();

        /// <summary>
        /// Invoked from OnPreRender when set, after the base pre-render step.
        /// </summary>
        internal RegisterScriptIncludes RegisterScript;

        protected delegate void SetControlsReadonly();

        /// <summary>
        /// Called from Page_PreRenderComplete only when the control is rendered and its computed
        /// mode is READONLY.
        /// </summary>
        protected SetControlsReadonly SetReadOnly;

        protected List<CustomEvent> m_lstCustomEvents = new List<CustomEvent>();


        /// <summary>
        /// Tri-state render decision: null means no decision of its own, and the IsRendered getter
        /// then falls back to the parent's answer.
        /// </summary>
        private bool? m_isRendered = null;

        /// <summary>
        /// Null means the read-only mode has not been computed yet; ComputeControlReadOnlyMode only
        /// fills it while it is null.
        /// </summary>
        private ReadOnlyMode? m_isEnabled = null;

        /// <summary>
        /// Render flag restored from view state; copied back into m_isRendered when pre-render work
        /// is skipped for this control.
        /// </summary>
        private bool m_wasRendered = true;

        bool m_wasPartialRendered = true;

        /// <summary>
        /// Defaults to READONLY, so a control with no saved enable state is treated as read-only.
        /// </summary>
        ReadOnlyMode m_wasEnabled = ReadOnlyMode.READONLY;

        /// <summary>
        /// Set in Page_PreRenderComplete from the read-only mode and IsIncorect; when the control
        /// is editable and not incorrect it keeps its previous value.
        /// </summary>
        protected ControlState m_state;


        /// <summary>
        /// When false, Render writes nothing and pre-render computations are skipped unless the
        /// form is on its first pass; the value is also stored in view state together with
        /// WasPartialRendered.
        /// </summary>
        public bool ShoudlRender { get; set; } = true;

        /// <summary>
        /// Lazy cache for HandlerAssignments.
        /// </summary>
        HandlerControlAssignment[] m_handlerAssignments = null;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised at the end of every ComputeControlVisibility call, including calls where the
        /// visibility was already known.
        /// </summary>
        public event EventHandler VisibilityComputed;

        #endregion Events

        #region Properties

        public abstract string ValidClientId { get; }

        /// <summary>
        /// Defaults to the Panel's TagKey.
        /// </summary>
        protected virtual System.Web.UI.HtmlTextWriterTag ValidTag
        {
            get
            {
                return TagKey;
            }
        }

        /// <summary>
        /// Default class handed to StylesHelper by CorrectStyles just before rendering.
        /// </summary>
        protected virtual StylesHelper.DefaultClasses DefaultStyleClass
        {
            get
            {
                return StylesHelper.DefaultClasses.DEF;
            }
        }

        internal virtual bool AddWrapPanel
        {
            get
            {
                return true;

            }

        }

        public WebBootstrapContainer BootstrapContainer { get; internal set; }

        [Obsolete("Proszę używać właściwości HandlerControAssignments.")]
        public virtual DynamicHandler[] Handlers
        {
            get { return null; }
        }

        public virtual HandlerControlAssignment[] HandlerControlAssignments
        {
            get { return null; }
        }

        /// <summary>
        /// Reads the virtual HandlerControlAssignments once and keeps the array; if the override
        /// returns null, it is asked again on the next access.
        /// </summary>
        public HandlerControlAssignment[] HandlerAssignments
        {
            get
            {
                return m_handlerAssignments ?? (m_handlerAssignments = HandlerControlAssignments);
            }
        }

        public virtual bool EncodeContent
        {
            get
            {
                return true;
            }
        }

        public virtual string Identifier
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// A new context is created through the factory on each access rather than cached.
        /// </summary>
        public DynamicContext DynamicContext
        {
            get
            {
                return ObjectBuilder.GetInstance<IFormContextFactory>().CreateFormContext(this, this.Form);
            }
        }

        public virtual string DebuggerDisplay
        {

            get
            {
                // Produces text like "Ctl: TextBox 'Amount'  @Tab 'Main' ) DA: ... Def: ..."; the
                // data access and definition parts are empty when those are null.
                return "Ctl: " + GetType().Name + " '" + Name + "' " +
                    (ParentContainer == null ? "" : " @" + ParentContainer.GetType().Name + " '" + ParentContainer.Name + "' )")
                     + " DA: " + DataAccess?.DebuggerDisplay
                     + " Def: " + Definition?.DebuggerDisplay;
            }
        }

        /// <summary>
        /// To wykorzystwuję do ustawiania kontroli na przeklamane
        /// </summary>
        public bool IsIncorect { get; set; }
        /// <summary>
        /// Setting the parent does not reset the cached Form, ParentTab or ParentSubForm values.
        /// </summary>
        public WebBaseContainer ParentContainer
        {
            get { return m_ctlParentContainer; }
            set
            {
                m_ctlParentContainer = value;


            }
        }

        /// <summary>
        /// Taken from the parent, so a control without a ParentContainer needs a type that
        /// overrides this.
        /// </summary>
        public virtual FormulaConfiguration Configuration
        {
            get { return this.ParentContainer.Configuration; }
        }

        /// <summary>
        /// Walks up the parent chain once and caches the root; it stays null while there is no
        /// parent.
        /// </summary>
        public virtual Forms.Web.FormControls.WebMainForm Form
        {
            get
            {
                if (m_ctlRoot == null && ParentContainer != null)
                {
                    m_ctlRoot = ParentContainer.Form;
                }
                return m_ctlRoot;
            }
        }

        Forms.ControlInterfaces.IMainFormRt IWebBaseControlRt.Form
        {
            get
            {
                return Form;
            }
        }

        public virtual Forms.Web.FormControls.Tab ParentTab
        {
            get
            {
                if (m_tabs == null && ParentContainer != null)
                {
                    if (ParentContainer is Forms.Web.FormControls.Tab)
                    {
                        return (Forms.Web.FormControls.Tab)ParentContainer;
                    }
                    m_tabs = ParentContainer.ParentTab;
                }
                return m_tabs;
            }
        }

        /// <summary>
        /// Cached like Form; a null result is looked up again on each access.
        /// </summary>
        public virtual Forms.Web.FormControls.WebSubFormControl ParentSubForm
        {
            get
            {
                if (m_subForm == null && ParentContainer != null)
                {
                    m_subForm = ParentContainer.ParentSubForm;
                }
                return m_subForm;
            }
        }




        /// <summary>
        /// Returns the nearest sub-form's own form control, or the main form when the control is
        /// not inside a sub-form.
        /// </summary>
        public WebPortlet GetFormUp()
        {
            return this.ParentSubForm?.SubFormControl ?? (WebPortlet)this.Form;
        }


        /// <summary>
        /// Like GetFormUp, but asks the sub-form for its first non-const form, falling back to the
        /// main form.
        /// </summary>
        public WebPortlet GetDataFormUp()
        {
            return this.ParentSubForm?.GetFirstNonConstForm() ?? (WebPortlet)this.Form;
        }

        public virtual IDataProxy DataAccess
        {
            get
            {
                return ParentContainer.DataAccess;
            }
        }

        /// <summary>
        /// Always the form's display mode; assignments are ignored.
        /// </summary>
        public virtual Common.Navigation.DisplayMode ControlDisplayMode
        {
            get
            {
                return Form.DisplayMode;
            }
            set
            {
            }
        }

        [VisibleInFormulaEditor]
        public DynamicValue<RentaRel.BusinessPlatform.Common.Enums.ReadOnlyMode> IsReadOnly { get; set; }


        public int Column { get; set; }

        public int Row { get; set; }

        public int ColumnSpan { get; set; }

        public int RowSpan { get; set; }

        public string Name { get; set; }

        public DynamicValue<bool> IsVisible { get; set; }

        public HidingMode ControlHidingMode { get; set; }

        public DynamicValue<string> Styles { get; set; }

        public List<CustomEvent> CustomEvents
        {
            get { return m_lstCustomEvents; }
            set { m_lstCustomEvents = value; }
        }

        public List<KeyValuePair<string, string>> CustomAttributes { get; private set; }

        /// <summary>
        /// False whenever any ancestor was not rendered on the previous request; otherwise the
        /// control's own restored flag.
        /// </summary>
        public bool WasRendered
        {
            get
            {
                if (ParentContainer != null)
                {
                    if (!ParentContainer.WasRendered)
                    {
                        return false;
                    }
                }
                return m_wasRendered;
            }
        }

        public bool WasPartialRendered
        {
            get
            {
                if (ParentContainer != null)
                {
                    if (!ParentContainer.WasPartialRendered)
                    {
                        return false;
                    }
                }
                return m_wasPartialRendered;
            }
            set
            {
                m_wasPartialRendered = value;
            }
        }

        /// <summary>
        /// Own false or any ancestor false wins; otherwise the control's own value is returned, so
        /// own null with parent true gives null and own true with parent null gives true.
        /// </summary>
        public bool? IsRendered
        {
            get
            {
                if (m_isRendered.HasValue)
                {
                    if (m_isRendered.Value == false)
                    {
                        return false;
                    }
                }
                if (ParentContainer?.IsRendered != null)
                {
                    if (ParentContainer.IsRendered == false)
                    {
                        return false;
                    }
                }
                return m_isRendered;
            }
            protected internal set
            {
                m_isRendered = value;
            }
        }

        /// <summary>
        /// Only an EDITABLE value defers upward, so the control reports EDITABLE only if every
        /// ancestor up the chain also reports it; any other own value is returned unchanged.
        /// </summary>
        public ReadOnlyMode WasEnabled
        {
            get
            {
                if (ParentContainer != null && m_wasEnabled == ReadOnlyMode.EDITABLE)
                {
                    return ParentContainer.WasEnabled;
                }
                return m_wasEnabled;
            }
        }

        [Obsolete()]
        public ReadOnlyMode? IsControlEnabled
        {
            get
            {
                return ComputedControlReadOnlyMode;
            }
            protected internal set
            {
                ComputedControlReadOnlyMode = value;
            }
        }

        /// <summary>
        /// Same upward rule as WasEnabled: an own EDITABLE is replaced by the parent's computed
        /// mode, while null or another own value is returned as is.
        /// </summary>
        public ReadOnlyMode? ComputedControlReadOnlyMode
        {
            get
            {
                if (ParentContainer != null && m_isEnabled == RentaRel.BusinessPlatform.Common.Enums.ReadOnlyMode.EDITABLE)
                {
                    return ParentContainer.ComputedControlReadOnlyMode;
                }
                return m_isEnabled;
            }
            set
            {
                m_isEnabled = value;
            }
        }

        public bool? ComputedControlVisibility { get; set; }


        /// <summary>
        /// Climbs to the first ancestor that is an ISubFormControl and returns its computed mode;
        /// without such an ancestor the topmost container's own m_isEnabled is returned.
        /// </summary>
        protected internal ReadOnlyMode? GetSubFormReadOnlyMode
        {
            get
            {
                if (ParentContainer != null)
                {
                    if (!(ParentContainer is ISubFormControl))
                    {
                        return ParentContainer.GetSubFormReadOnlyMode;
                    }
                    else
                    {
                        return ParentContainer.ComputedControlReadOnlyMode;
                    }
                }
                return m_isEnabled;
            }
        }

        /// <summary>
        /// Delegated up the tree and used as the prefix of FullName.
        /// </summary>
        internal virtual string ExtraName
        {
            get
            {
                return ParentContainer.ExtraName;
            }
        }

        public string FullName
        {
            get
            {
                return ExtraName + Name;
            }
        }

        public ControlDefinition Definition { get; }

        #endregion Properties


        #region Constructors

        /// <summary>
        /// The definition must not be null; layout, visibility, hiding mode and styles are copied
        /// once here, so later changes to the definition are not seen.
        /// </summary>
        protected WebBaseControl(ControlDefinition a_definition)
        {
            this.Definition = a_definition;
            Column = a_definition.Column;
            ColumnSpan = a_definition.ColumnSpan;
            Name = a_definition.Name;
            Row = a_definition.Row;
            RowSpan = a_definition.RowSpan;
            IsVisible = a_definition.IsVisible;
            ControlHidingMode = a_definition.ControlHidingMode;
            CustomAttributes = new List<KeyValuePair<string, string>>();
            Styles = a_definition.Styles;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Stores the value in the form container's view state rather than this control's, so it
        /// stays with the form.
        /// </summary>
        protected internal void AddToExternalViewState(string a_strKey, object a_oValue)
        {
            Form.FormContainer.AddToViewState(a_strKey, a_oValue);
        }

        protected internal object GetFromExternalViewState(string a_strKey)
        {
            return Form.FormContainer.GetFromViewState(a_strKey);
        }


        #region Wykonania


        /// <summary>
        /// Order matters: the control is registered with the form before its children are built,
        /// and the visitor runs last so it sees the complete child collection.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Page.Error += new EventHandler(Page_Error);

            Form.RegisterControl(this);

            FillControlCollection();

            if (ParentContainer != null && ParentContainer.Visitor != null)
            {
                Accept(ParentContainer.Visitor);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Only the first control registered on the form raises OnControlsInitialized, so the
            // form is told once per load.
            if (Form.FormControls.FirstOrDefault() is WebBaseControl foc && foc == this)
                Form.OnControlsInitialized(new EventArgs());

            // The page must implement IVbpBasePage; on ordinary requests the incorrect flag loaded
            // from view state is cleared, while asynchronous requests keep it.
            if (!((IVbpBasePage)this.Page).IsAsynchronous)
            {
                this.IsIncorect = false;
            }

            base.OnLoad(e);
        }


        protected abstract void FillControlCollection();

        protected virtual void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        #endregion Wykonania

        public virtual void Page_Error(object sender, EventArgs e)
        {
        }

        #region Wykonania renderowania

        /// <summary>
        /// Runs for every control after the whole page's PreRender; it decides visibility first and
        /// only then applies read-only and state logic to rendered controls.
        /// </summary>
        void Page_PreRenderCompletePrivate(object sender, EventArgs e)
        {
            if (Form.FirstTime == true || ShoudlRender)
            {
                // Publishes this control as CurrentControl so formulas evaluated during visibility
                // and style computation can refer to it.
                Configuration.SetData("CurrentControl", this);
                try
                {
                    SetControlVisibility();
                    if (this.IsRendered == true)
                    {
                        Page_PreRenderComplete(sender, e);
                    }
                    else
                    {
                        // A hidden control keeps the enable state it had on the previous request
                        // instead of recomputing it.
                        m_isEnabled = m_wasEnabled;
                    }
                }
                catch (Exception ex)
                {
                    // Formula errors are rethrown as the configuration's extended exception when
                    // one can be built; otherwise the original exception propagates unchanged.
                    var extendedException = this.Form.Configuration.CreateFormulaExtendedNullException(ex);
                    if (extendedException == null)
                    {
                        throw;
                    }
                    throw extendedException;
                }
        }
            else
            {
                // Skipped controls take back both flags restored from view state, so the next
                // SaveViewState writes the same values again.
                m_isEnabled = m_wasEnabled;
                m_isRendered = m_wasRendered;
            }

            // Only controls that end up rendered join the form's tab order.
            if (this.IsRendered == true)
            {
                Form.RegisterTabControl(this);
            }
        }

        /// <summary>
        /// Computes the read-only mode, then reads it with Value; ComputeControlReadOnlyMode has
        /// just filled it in if it was null.
        /// </summary>
        public virtual void Page_PreRenderComplete(object sender, EventArgs e)
        {
            ComputeControlReadOnlyMode();

            RentaRel.BusinessPlatform.Common.Enums.ReadOnlyMode readOnlyMode = this.ComputedControlReadOnlyMode.Value;

            if (this.IsRendered == true && readOnlyMode == ReadOnlyMode.READONLY && this.SetReadOnly != null)
            {
                SetReadOnly();
            }


            // ustawiam kontrolę jako edytowalna albo nie lub czy jest incorrect ?

            if (readOnlyMode == ReadOnlyMode.READONLY && IsIncorect == false)
            {
                m_state = ControlState.READONLY;
            }
            else if (readOnlyMode == ReadOnlyMode.READONLY && IsIncorect == true)
            {
                m_state = ControlState.READONLY_ICONRRECT;
            }
            else if (readOnlyMode != ReadOnlyMode.READONLY && IsIncorect == true)
            {
                m_state = ControlState.INCORRECT;
            }

            // Clears the flag after use, so an incorrect mark lasts one round unless set again.
            IsIncorect = false;

            // Style providers handle styling themselves, including the state-dependent style;
            // other controls get the Styles value merged into CssClass.
            if (this is IStyleProvider stProvider)
            {
                if (!DynamicValue.IsNullOrEmptyOrDefault(this.Styles))
                {
                    var styles = Styles.GetValue(this);
                    stProvider.SetStyle(styles);
                }

                stProvider.SetStateDependentStyle(m_state);
            }
            else
            {
                if (!DynamicValue.IsNullOrEmptyOrDefault(this.Styles))
                {
                    // Splits both class lists on spaces and unions them without duplicates, for
                    // example "a b" plus "b c" gives "a b c".
                    this.CssClass = string.Join(" ", this.CssClass.Split(' ').Union(this.Styles.GetValue(this).Split(' ')));
                }

            }


        }

        /// <summary>
        /// The handler is attached here so it runs at PreRenderComplete, after every control's
        /// PreRender.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            Page.PreRenderComplete += new EventHandler(Page_PreRenderCompletePrivate);

            base.OnPreRender(e);

            if (RegisterScript != null)
            {
                RegisterScript();
            }

            RegisterCustomEvents();
            AddCustomAttributes();
        }

        protected virtual void CorrectStyles()
        {
            StylesHelper.CorrectControlStyle(this, this.DefaultStyleClass, null);
        }

        /// <summary>
        /// Style classes are corrected just before output, and nothing is written when ShoudlRender
        /// is false.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (ShoudlRender)
            {
                this.CorrectStyles();
                base.Render(writer);
            }
        }

        #region Custom Events


        protected virtual void RegisterCustomEvents()
        {
        }

        /// <summary>
        /// Passes each stored key/value pair to InnerAddCustomAttributes in list order, provided
        /// AddCustomAttributeCondition allows it.
        /// </summary>
        protected void AddCustomAttributes()
        {
            if (AddCustomAttributeCondition())
            {
                foreach (var keyValuePair in CustomAttributes)
                {
                    InnerAddCustomAttributes(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }

        protected virtual bool AddCustomAttributeCondition()
        {
            return true;
        }

        public virtual void InnerAddCustomAttributes(string a_key, string a_value)
        {

        }
        #endregion Custom Events

        #endregion Wykonania renderowania

        #region ViewState

        protected override object SaveViewState()
        {
            // Slot layout: 0 base state, 1 render flag, 2 enable mode, 3 partial-render flag, 4
            // incorrect flag; LoadViewState reads the same positions.
            object[] state = new object[5];
            state[0] = base.SaveViewState();
            // Nullable values with no value are saved as null so the load side can tell them
            // apart.
            state[1] = m_isRendered.HasValue ? StringSerialization.Serialize(m_isRendered.Value) : null;
            state[2] = m_isEnabled.HasValue ? StringSerialization.Serialize(m_isEnabled.Value) : null;
            // Saved as true if the control either was partially rendered or is set to render now.
            state[3] = StringSerialization.Serialize(this.WasPartialRendered || this.ShoudlRender);
            state[4] = StringSerialization.Serialize(IsIncorect);

            return state;
        }

        protected override void LoadViewState(object savedState)
        {
            object[] myState = (object[])savedState;
            base.LoadViewState(myState[0]);
            m_wasRendered = StringSerialization.Deserialize<bool>((string)myState[1]);
            // Missing values fall back to READONLY for enable mode, true for partial render and
            // true for the incorrect flag.
            m_wasEnabled = ((string)myState[2]) == null ? ReadOnlyMode.READONLY : StringSerialization.Deserialize<ReadOnlyMode>((string)myState[2]);
            m_wasPartialRendered = ((string)myState[3]) == null ? true : StringSerialization.Deserialize<bool>((string)myState[3]);
            IsIncorect = ((string)myState[4]) == null ? true : StringSerialization.Deserialize<bool>((string)myState[4]);

        }


        #endregion ViewState

        protected virtual void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, this);
        }

        /// <summary>
        /// Display mode View forces READONLY; otherwise the IsReadOnly formula is evaluated with
        /// EDITABLE as default, and a value set earlier is kept.
        /// </summary>
        public virtual void ComputeControlReadOnlyMode()
        {
            if (!m_isEnabled.HasValue)
            {
                this.ComputedControlReadOnlyMode = this.ControlDisplayMode == Common.Navigation.DisplayMode.View ? ReadOnlyMode.READONLY : this.IsReadOnly.GetValueOrDefault(this, ReadOnlyMode.EDITABLE);
            }
        }

        public virtual void ComputeControlVisibility()
        {
            if (!ComputedControlVisibility.HasValue)
            {
                // An empty IsVisible counts as visible; otherwise the formula decides, and an
                // existing value is never overwritten.
                this.ComputedControlVisibility = this.IsVisible.IsNullOrEmpty() || this.IsVisible.GetValue(this);
            }

            VisibilityComputed?.Invoke(this, EventArgs.Empty);

        }

        public virtual List<string> GetTabOrderSortedControlIds()
        {
            return new List<string>();
        }

        #region IFormulaValueContext implementation

        /// <summary>
        /// Builds a fresh record on the definition's CTL tree; values are supplied as delegates so
        /// only fields a formula references get evaluated.
        /// </summary>
        protected virtual DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var retVal = new DataRecord(Definition.CtlTree);
            FillCtlTree(retVal, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                ["Name"] = () => Definition.Name,
                ["IsVisible"] = () => IsVisible?.GetValue(this),
                ["Column"] = () => Column,
                ["ColumnSpan"] = () => ColumnSpan,
                ["Row"] = () => Row,
                ["RowSpan"] = () => RowSpan,
                ["ControlHidingMode"] = () => ControlHidingMode.ToString(),
                ["Styles"] = () => Styles?.GetValue(this),
            });

            return retVal;
        }

        protected void FillCtlTree(DataRecord a_retVal, HashSet<string> a_referencedPaths, Dictionary<string, Func<object>> a_fields)
        {
            // A null path set means every field is filled; otherwise only fields whose names are
            // in the set, for example {"Row"} fills only Row.
            var filteredFields =
            a_referencedPaths == null
                ? a_fields
                : a_fields.Where<KeyValuePair<string, Func<object>>>(field => a_referencedPaths.Contains(field.Key));

            foreach (var field in filteredFields)
            {
                a_retVal[field.Key] = field.Value();
            }
        }

        public virtual ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            return a_ve.ExprGroup.CreateGroupRunner(this);
        }

        public virtual ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
        {
            return a_ve.CreateRunner(a_egr);
        }

        #endregion IFormulaValueContext implementation

        #region IFormParametersContainer

        InputParameters IFormParametersContainer.Parameters => Form.Parameters;

        #endregion IFormParametersContainer

        #region ICtlTreeGetter

        /// <summary>
        /// Collects the target names of paths on the CTL tree; with a null expression the set is
        /// null and the whole record is filled.
        /// </summary>
        DataRecord ICtlTreeGetter.GetCtlTreeData(ValueExpression a_ve)
        {
            var referencedPaths = a_ve?.ReferencedPaths
                .Where(x => x.TreeName == "CTL")
                .Select(x => x.PathRes.Target.Name).ToHashSet();
            return GetCtlTreeRecord(referencedPaths);
        }

        #endregion ICtlTreeGetter

        #region IMainDataRecordProvider

        /// <summary>
        /// Null when the data access element is not a DataRecord.
        /// </summary>
        DataRecord IMainDataRecordProvider.MainDataRecord => this.DataAccess.Element as DataRecord;

        #endregion IMainDataRecordProvider

        /// <summary>
        /// Uses BP Form context to find service object
        /// Implementation of interface <see cref="IServiceProvider"/>
        /// </summary>
        /// <param name="serviceType">The type of service that should be returned from BP context form</param>
        /// <returns>Service object of required <paramref name="serviceType"/></returns>
        public object GetService(Type serviceType)
        {
            // Service lookup runs against the root form's dynamic context, so every control on a
            // form resolves services the same way.
            return serviceType.GetServiceH(Form.DynamicContext);
        }
        #endregion Methods
    }
}
