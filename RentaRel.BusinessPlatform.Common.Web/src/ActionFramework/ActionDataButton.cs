/*
 * Renders one configured action as a link button. During init it copies client-side script from
 * the action data into the onclick or onmouseover attributes and prepares a confirmation dialog.
 * During pre-render it sets the tooltip and reload target, then defers text, CSS, visitors and the
 * dialog to the page's PreRenderComplete. The display mode selects a shared ActionState from a
 * static table, and the read-only state narrows Enabled and Visible from the action's read-only
 * settings. Dynamic values resolve against MyContext, and expression lookups go to the binding
 * container. A small extension class walks the parent chain to find an ancestor of a given type.
 */
namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Framework;
    using Controls;
    using DynamicValues;
    using Interfaces;

    using Navigation;

    using Utility;

    using RentaRel.archITekt.Core.Data;
    using RentaRel.BusinessPlatform.Common.ActionFramework;
    using RentaRel.BusinessPlatform.Common.ControlInterfaces;
    using RentaRel.BusinessPlatform.Common.DynamicValues;
    using RentaRel.Framework.Formula;

    using VTS2.Base.Expression;

    /// <summary>
    /// The action data button.
    /// </summary>
    public class ActionDataButton : LinkButtonWithIcon, IFormulaValueContext, IDynamicContextId, IHandlerControlAssignments, IEvents, IExpressionValueContext
    {
        /// <summary>
        /// The m en mode.
        /// </summary>
        private readonly DisplayMode m_enuMode;

        /// <summary>
        /// The m action state.
        /// </summary>
        private ActionState m_asCurrentState;

        /// <summary>
        /// The m_dic states.
        /// </summary>
        private static readonly Dictionary<DisplayMode, ActionState> m_dicStates;

        /// <summary>
        /// The m_visitors applied.
        /// </summary>
        public bool m_visitorsApplied = false;

        #region Implementation of IDynamicValueContext

        /// <summary>
        /// Gets the dynamic context.
        /// </summary>
        /// <value>
        /// The dynamic context.
        /// </value>
        public DynamicContext DynamicContext
        {
            get
            {
                // Each read builds a fresh ButtonExecutionContext holding the current Page and
                // this button, so nothing is cached between reads.
                return new BusinessPlatform.Common.Web.ExecutionContext.ButtonExecutionContext { CurrentPage = Page, Button = this };
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        public FormulaConfiguration Configuration { get; set; }

        #region Properties

        /// <summary>
        /// Gets the action.
        /// </summary>
        public ButtonActionData Action
        {
            get
            {
                // Yields null when Definition is null, when OnClick is not an
                // ActionDynamicHandler, or when that handler has no ActionData.
                var dynamicHandler = this.Definition?.OnClick as ActionDynamicHandler;
                return dynamicHandler == null ? null : dynamicHandler.ActionData;
            }
        }

        /// <summary>
        /// Gets the definition.
        /// </summary>
        public ActionDataButtonDefinition Definition { get; }

        /// <summary>
        /// Gets a value indicating whether hide on action panel.
        /// </summary>
        public bool HideOnActionPanel
        {
            get
            {
                return this.Definition.HideOnActionList;
            }
        }

        /// <summary>
        /// Gets the user roles.
        /// </summary>
        public string[] UserRoles { get; }

        /// <summary>
        /// Gets or sets the confirmation dialog.
        /// </summary>
        public DialogBoxControl ConfirmationDialog { get; set; }

        /// <summary>
        /// Gets the formula value context.
        /// </summary>
        public IFormulaValueContext FormulaValueContext { get; }

        /// <summary>
        /// Buttons built with the FormulaConfiguration constructor never set FormulaValueContext,
        /// so their dynamic values resolve against the button itself.
        /// </summary>
        internal IFormulaValueContext MyContext => FormulaValueContext ?? this;

        /// <summary>
        /// Sets the mode.
        /// </summary>
        public DisplayMode Mode
        {
            set
            {
                // Only Normal and ReadOnly (with their aliases) have states; Preview throws
                // KeyNotFoundException.
                this.m_asCurrentState = m_dicStates[value];
            }
        }

        #endregion

        /// <summary>
        /// Initializes static members of the <see cref="ActionDataButton"/> class.
        /// </summary>
        static ActionDataButton()
        {
            // One state object per mode is shared by every button; the state classes keep no
            // fields and act only on the button passed to them.
            m_dicStates = new Dictionary<DisplayMode, ActionState>();
            m_dicStates[DisplayMode.Normal] = new NormalActionState();
            m_dicStates[DisplayMode.ReadOnly] = new ReadOnlyActionState();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionDataButton"/> class.
        /// </summary>
        /// <param name="a_definition">
        /// The a_definition.
        /// </param>
        public ActionDataButton(ActionDataButtonDefinition a_definition, DisplayMode a_enuMode, string[] a_arrUserRoles, IFormulaValueContext a_formulaValueContex)
        {
            this.Definition = a_definition;
            this.m_enuMode = a_enuMode;
            // The mode lookup runs at construction, so a mode missing from the table throws before
            // the control joins the page.
            this.m_asCurrentState = m_dicStates[this.m_enuMode];
            this.UserRoles = a_arrUserRoles;
            // With view state off, the Text stored in ViewState during PreRenderComplete is not
            // kept across postbacks, so it is recomputed on each request.
            EnableViewState = false;
            FormulaValueContext = a_formulaValueContex;
        }

        /// <summary>
        /// Does the same as the other constructor but stores a FormulaConfiguration and leaves
        /// FormulaValueContext null.
        /// </summary>
        public ActionDataButton(ActionDataButtonDefinition a_definition, DisplayMode a_enuMode, string[] a_arrUserRoles, FormulaConfiguration a_configuration)
        {
            this.Definition = a_definition;
            this.m_enuMode = a_enuMode;
            this.m_asCurrentState = m_dicStates[this.m_enuMode];
            this.UserRoles = a_arrUserRoles;
            EnableViewState = false;
            this.Configuration = a_configuration;
        }

        #region Overrides of Control

        /// <summary>
        /// The on init.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.IconId = Definition.IconId;
            // Id copying, the confirmation dialog and client script apply only to an
            // ActionDynamicHandler whose ActionData is set.
            if (this.Definition.OnClick is ActionDynamicHandler dynamicHandler && dynamicHandler.ActionData != null)
            {
                // Gives the action data the definition's Id so the action carries the id of the
                // button that owns it.
                dynamicHandler.ActionData.Id = this.Definition.Id;
                this.AddConfirmationDialogIfNeeded(dynamicHandler);
                this.ApplyClientCode(dynamicHandler.ActionData);

                // The outer action's script is appended first, then each child's script in
                // ActionList order.
                if (dynamicHandler.ActionData is ICompositeActionData composite)
                {
                    composite.ActionList.ForEach(this.ApplyClientCode);
                }
            }

            // This runs after the action scripts are added, so an action script "alert(1)" yields
            // the onclick "alert(1);Web.ClearMessages();".
            this.Attributes["onclick"] += "Web.ClearMessages();";
        }

        public void AddConfirmationDialogIfNeeded(ActionDynamicHandler actionHandler)
        {
            // A null ActionData makes the test false through ??, so no dialog is created.
            if (actionHandler.ActionData?.AmIStaticConfirmation() ?? false)
            {
                // The dialog is only prepared here; Page_PreRenderComplete adds it to Controls,
                // and only if the button is still Enabled at that point.
                this.ConfirmationDialog = new DialogBoxControl
                {
                    Type = DialogType.Question,
                    UsePostBack = true,
                    ElementID = this.ClientID,
                    Text = actionHandler.ActionData.ConfirmationText.GetValue(MyContext)
                };
            }
        }


        /// <summary>
        /// The on pre render.
        /// </summary>
        /// <param name="e">
        /// The e.
        /// </param>
        protected override void OnPreRender(EventArgs e)
        {
            var actionHandler = Definition.OnClick as ActionDynamicHandler;

            if (actionHandler != null)
            {
                this.DestinationContainerName = PopupHelper.GetRefreshTypeKey(actionHandler.ReloadKind);

                if (actionHandler.ReloadKind == ReloadKinds.Page)
                {
                    // This goes after the scripts added in OnInit, so for a Page reload the other
                    // scripts run first and the link's default postback is then cancelled.
                    Attributes["onclick"] += "return false;";
                }
            }
            else
            {
                this.DestinationContainerName = string.Empty;
            }
            // The tooltip resolves against the button itself, not MyContext, and falls back to an
            // empty string.
            ToolTip = DynamicValue.GetValueOrDefault(Definition.ToolTip, this, string.Empty);
            
            base.OnPreRender(e);
            // Subscribing here defers text, CSS, visitors and the dialog until every control's
            // PreRender has run, so any changes to Enabled made during PreRender are already in
            // place.
            Page.PreRenderComplete += this.Page_PreRenderComplete;

            // The Page.Items flag registers CheckNMB at most once per request, and only when some
            // button sits inside an UpdatePanelControl.
            if (Page.Items["IsAsyncButtonWarning"] == null && this.HasAncestor<UpdatePanelControl>())
            {
                Page.Items.Add("IsAsyncButtonWarning", true);
                JsArgumentsHelper.AddSimpleJs(Page, "CheckNMB();");
            }
        }

        /// <summary>
        /// The page load.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void Page_PreRenderComplete(object sender, EventArgs e)
        {
            // LinkButton reads Text from ViewState["Text"], so this sets the displayed caption
            // from the definition's name.
            this.ViewState["Text"] = this.Definition.Name.GetValue(MyContext);
            if (!DynamicValue.IsNullOrEmpty(Definition.CssClass))
            {
                // A leading space is always added, so an empty CssClass with a definition class of
                // "primary" gives " primary".
                CssClass = (CssClass ?? "") + " " + Definition.CssClass.GetValue(MyContext);
            }

            // Visitors may already have been applied through an earlier call; the flag inside
            // ApplyVisitors stops a second pass.
            ApplyVisitors();

            // A disabled button gets no confirmation dialog markup.
            if (this.Enabled && ConfirmationDialog != null)
            {
                this.Controls.Add(ConfirmationDialog);
            }
        }

        #endregion

        /// <summary>
        /// The set accessibility.
        /// </summary>
        public void SetAccessibility()
        {
            // Delegates to the state chosen by the mode; the Normal state changes nothing.
            this.m_asCurrentState.SetAccessibility(this);
        }

        /// <summary>
        /// The apply visitors.
        /// </summary>
        public void ApplyVisitors()
        {
            // The flag is a public field and is never reset here, so visitors run at most once per
            // button instance.
            if (m_visitorsApplied)
            {
                return;
            }

            // The visitors for the current Action come from IActionManagerHelper, resolved by
            // ObjectBuilder, and each one is handed this button through Accept.
            ObjectBuilder
                .GetInstance<IActionManagerHelper>()
                .GetVisitors(Action)
                .ForEach(this.Accept);

            // Set only after every visitor has run; if one throws, the flag stays false and a
            // later call runs all of them again.
            m_visitorsApplied = true;
        }

        /// <summary>
        /// The add to view state.
        /// </summary>
        /// <param name="a_key">
        /// The a_key.
        /// </param>
        /// <param name="a_value">
        /// The a_value.
        /// </param>
        public void AddToViewState(string a_key, object a_value)
        {
            this.ViewState.Add(a_key, a_value);
        }

        /// <summary>
        /// The accept.
        /// </summary>
        /// <param name="visitor">
        /// The visitor.
        /// </param>
        public void Accept(IVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// The extended interface is checked first, so its ExecutionMode decides the attribute; any
        /// mode other than OnClick or OnMouseOver adds no script.
        /// </summary>
        private void ApplyClientCode(ButtonActionData actiondata)
        {
            if (actiondata is IExtendedClientButtonActionData extAction)
            {

                if (extAction.ExecutionMode == JavaScriptExecutionMode.OnClick)
                {
                    Attributes["onclick"] += FormatJs(extAction.JavaScript);
                }
                else if (extAction.ExecutionMode == JavaScriptExecutionMode.OnMouseOver)
                {
                    Attributes["onmouseover"] += FormatJs(extAction.JavaScript);
                }
            }
            else if (actiondata is IClientButtonActionData clientMethodAction)
            {
                Attributes["onclick"] += FormatJs(clientMethodAction.JavaScript);
            }
        }

        /// <summary>
        /// Terminates a script so that appended scripts do not merge: "doX()" becomes "doX();",
        /// while "if(a){b()}" and "doX();" are returned unchanged after trimming, and
        /// whitespace-only input becomes "".
        /// </summary>
        private static string FormatJs(string jsScript)
        {
            jsScript = jsScript.Trim();

            if (string.IsNullOrEmpty(jsScript))
            {
                return jsScript;
            }
            var lastChar = jsScript[jsScript.Length - 1];
            if (lastChar == '}' || lastChar == ';')
            {
                return jsScript;
            }

            return jsScript + ";";
        }

        /// <summary>
        /// Each read builds a new one-element array holding OnClick, even when OnClick is null.
        /// </summary>
        public DynamicHandler[] Handlers => new DynamicHandler[] {Definition.OnClick};

        public HandlerControlAssignment[] HandlerControlAssignments => new[] { new HandlerControlAssignment(Definition.OnClick, this) };

        /// <summary>
        /// Shows "?" in place of the id when Definition is null.
        /// </summary>
        public string Identifier => $"{Resources.Lang.CommonWeb.Action}: {Definition?.Id.ToString() ?? "?"}";
        public IRecordSpec RecordSpec { get; }

        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            // Returns null when the binding container does not implement IExpressionValueContext.
            return (this.BindingContainer as IExpressionValueContext)?.FillValueExpressionData(a_ve);
        }

        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
        {
            return (this.BindingContainer as IExpressionValueContext)?.FillExpressionGroupRunnerData(a_ve, a_egr);
        }
    }

    /// <summary>
    /// The action state.
    /// </summary>
    public abstract class ActionState
    {
        #region Public Methods

        /// <summary>
        /// The set accessibility.
        /// </summary>
        public abstract void SetAccessibility(ActionDataButton a_adbButton);

        #endregion
    }

    /// <summary>
    /// The normal action state.
    /// </summary>
    public class NormalActionState : ActionState
    {
        #region Overrides of ActionState

        /// <summary>
        /// The set accessibility.
        /// </summary>
        /// <param name="a_adbButton">
        /// The a_adb button.
        /// </param>
        public override void SetAccessibility(ActionDataButton a_adbButton)
        {
        }

        #endregion
    }

    /// <summary>
    /// The read only action state.
    /// </summary>
    public class ReadOnlyActionState : NormalActionState
    {
        #region Overrides of ActionState

        /// <summary>
        /// The set accessibility.
        /// </summary>
        /// <param name="a_adbButton">
        /// The a_adb button.
        /// </param>
        public override void SetAccessibility(ActionDataButton a_adbButton)
        {
            // The base Normal state does nothing.
            base.SetAccessibility(a_adbButton);
            // This only narrows access: an enabled button may be disabled, but a disabled one is
            // never re-enabled, and actions without IAccessibilityConfigurableActionData keep
            // their current Enabled value.
            if (a_adbButton.Enabled)
            {
                if (a_adbButton.Action is IAccessibilityConfigurableActionData actionData)
                {
                    a_adbButton.Enabled = actionData.ReadOnlyEnabled;
                }
            }

            // Every condition must hold, so in read-only mode an action that is not
            // IAccessibilityConfigurableActionData is always hidden, and IsVisible counts as true
            // when it has no value.
            a_adbButton.Visible = a_adbButton.Visible
                                  && a_adbButton.Definition.ReadOnlyVisibility
                                  && DynamicValue.GetValueOrDefault(a_adbButton.Definition.IsVisible, a_adbButton.MyContext, true)
                                  && a_adbButton.Action is IAccessibilityConfigurableActionData readOnlyData
                                  && readOnlyData.ReadOnlyEnabled;
        }

        #endregion
    }
    internal static class ControlExtensions
    {
        /// <summary>
        /// The search starts at the parent, not the control itself, and returns the nearest match
        /// or null once it passes the root.
        /// </summary>
        public static TAncestorType Ancestor<TAncestorType>(this System.Web.UI.Control a_control) where TAncestorType : System.Web.UI.Control
        {
            var parent = a_control.Parent;
            while (parent != null && !(parent is TAncestorType))
            {
                parent = parent.Parent;
            }
            return parent as TAncestorType;
        }

        public static bool HasAncestor<TAncestorType>(this System.Web.UI.Control control) where TAncestorType : System.Web.UI.Control
        {
            return control.Ancestor<TAncestorType>() != null;
        }
    } 
}
