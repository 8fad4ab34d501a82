/*
 * Form control for an action button that wraps an ActionDataButton. The constructor copies the
 * definition's settings and subscribes to the read-only notification. FillControlCollection
 * creates the inner button with the current user's rights and routes its clicks to the form
 * container's dynamic-handler dispatch. At pre-render the button's title and tooltip are resolved
 * into its action definition; at PreRenderComplete the button is disabled if the definition says
 * so. Members that dereference m_btButton without a check (SetStyle, SetControlVisibility,
 * Page_PreRenderComplete, SetControlsReadOnly) expect FillControlCollection to have run first;
 * ValidClientId and GetTabOrderSortedControlIds handle its absence.
 */
using RentaRel.BusinessPlatform.Common.ActionFramework;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework.Mvc.Security;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.Framework;
using RentaRel.Framework.Reflection;
using RentaRel.BusinessPlatform.Common.Context;
using RentaRel.BusinessPlatform.Rights.Context;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(FieldButtonDefinition))]
    public class WebButton : WebBaseControl, IButton, ITabIndex, IStyleProvider
    {
        private ActionDataButton m_btButton;

        /// <summary>
        /// Kept after FillControlCollection so that OnPreRender can set its Name and ToolTip once
        /// dynamic values can be evaluated.
        /// </summary>
        private ActionDataButtonDefinition m_actionDataButtonDefinition;

        public DynamicValue<string> ButtonText { get; set; }
        public DynamicValue<string> ToolTipDynamic { get; set; }
        public Guid? IconId { get; set; }
        public DynamicHandler ActionHandler { get; set; }

        public Guid Id { get; set; }
        public int TabOrder { get; set; }
        public bool ReadOnlyVisibility { get; set; }

        public FieldButtonDefinition Definition => (FieldButtonDefinition) base.Definition;

        public WebButton(FieldButtonDefinition a_boFieldButton) : base(a_boFieldButton)
        {
            ActionHandler = a_boFieldButton.ActionHandler;
            Id = a_boFieldButton.Id;
            IconId = a_boFieldButton.IconId;
            ButtonText = a_boFieldButton.ButtonText;
            ToolTipDynamic = a_boFieldButton.ToolTipDynamic;
            // Read-only handling runs through the SetReadOnly event, so it takes effect when that
            // event is raised rather than at construction.
            SetReadOnly += SetControlsReadOnly;
            ReadOnlyVisibility = a_boFieldButton.ReadOnlyVisibility;
        }

        public void SetStyle(string a_style)
        {
            m_btButton.CssClass = a_style;
        }

        /// <summary>
        /// Left empty, so a change of control state does not restyle the button.
        /// </summary>
        public void SetStateDependentStyle(ControlState a_state)
        {
        }

        public override string ValidClientId => m_btButton == null ? String.Empty : m_btButton.ClientID;

        /// <summary>
        /// Links ActionHandler to this button, with null as the third argument.
        /// </summary>
        public override HandlerControlAssignment[] HandlerControlAssignments => new HandlerControlAssignment[] {
                                                                 new HandlerControlAssignment(ActionHandler,this, null) };

        public override List<string> GetTabOrderSortedControlIds()
        {
            var list = new List<string>();

            if (m_btButton != null)
            {
                list.Add(m_btButton.ClientID);
            }

            return list;
        }

        protected override void SetControlVisibility()
        {
            m_btButton.SetAccessibility();

            // A button already made invisible by SetAccessibility goes through the overload that
            // forces hidden; otherwise visibility is left to the hiding-mode logic.
            if (m_btButton.Visible == false)
            {
                FormControlUtility.SetControlVisibility(false, ControlHidingMode, this, m_btButton);
            }
            else
            {
                FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_btButton);
            }
        }

        protected override void FillControlCollection()
        {
            var right = ObjectBuilder.GetInstance<IFormRights>();

            m_actionDataButtonDefinition = new ActionDataButtonDefinition()
            {
                OnClick = ActionHandler,
                IconId = IconId,
                Id = Id,
            };
            // The current user's rights are passed in, which is why SetAccessibility can hide the
            // button later.
            m_btButton = new ActionDataButton(m_actionDataButtonDefinition, ControlDisplayMode, right.CurrentUserRights(), this);

            // A confirmation dialog can only come from an ActionDynamicHandler; other handler
            // kinds never get one.
            if (ActionHandler is ActionDynamicHandler actionDynamic)
            {
                m_btButton.AddConfirmationDialogIfNeeded(actionDynamic);
            }

            // The control's Name is the definition's Id as a string.
            Name = Id.ToString();
            m_btButton.Click += ActionClick;
            Controls.Add(m_btButton);
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            base.OnPreRender(a_e);
            // Null when FillControlCollection has not run, in which case no title or tooltip is
            // set.
            if (m_actionDataButtonDefinition != null)
            {
                m_actionDataButtonDefinition.Name = new ConstantValue<string>(GetActionTitle());
                m_actionDataButtonDefinition.ToolTip = new ConstantValue<string>(GetToolTip());
            }
        }

        public override void Page_PreRenderComplete(object sender, EventArgs e)
        {
            base.Page_PreRenderComplete(sender, e);
            // Only a button that is still enabled is checked; IsDisabled defaults to false when it
            // yields no value.
            if (m_btButton.Enabled)
            {
                if (Definition.IsDisabled.GetValueOrDefault(this, false))
                {
                    SetButtonDisabled();
                }
            }
        }

        private void SetButtonDisabled()
        {
            // Disabling also switches to read mode, removes the button from the tab order and
            // appends the Kendo disabled class to any existing classes.
            m_btButton.Mode = DisplayMode.Read;
            m_btButton.Enabled = false;
            m_btButton.Attributes["tabindex"] = "-1";
            m_btButton.CssClass += " k-state-disabled";
        }

        /// <summary>
        /// Writing no begin or end tag leaves the inner button unwrapped in the markup.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            //do nothing - control does not need a div wrapper
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            //do nothing - control does not need a div wrapper
        }

        void SetControlsReadOnly()
        {
            // readonlyEnabled is true only when the action implements
            // IAccessibilityConfigurableActionData and its ReadOnlyEnabled flag is set. The button
            // stays visible if either this or ReadOnlyVisibility is true.
            bool readonlyEnabled = m_btButton.Action is IAccessibilityConfigurableActionData accessibilyConfigurableActionData && accessibilyConfigurableActionData.ReadOnlyEnabled;
            m_btButton.Visible = ReadOnlyVisibility | readonlyEnabled;

            // && binds tighter than ||, so the button is disabled when read-only mode meets an
            // unset IsDisabled, or when IsDisabled evaluates true, but never when readonlyEnabled
            // is set. Example: mode ReadOnly with IsDisabled as EmptyValue disables it; mode
            // ReadOnly with IsDisabled set to constant false does not.
            if (!readonlyEnabled && (ComputedControlReadOnlyMode == ReadOnlyMode.ReadOnly &&
                Definition.IsDisabled is EmptyValue<bool> || Definition.IsDisabled.GetValueOrDefault(this, false)))
            {
                SetButtonDisabled();
            }
        }

        private string GetToolTip()
        {
            if (ToolTipDynamic != null && ToolTipDynamic.IsNullOrEmpty() == false)
            {
                // An explicit tooltip wins only if it is a non-empty constant or a localized
                // value; any other dynamic value falls through to the action's description.
                if ((ToolTipDynamic is ConstantValue<string> && !string.IsNullOrEmpty(((ConstantValue<string>)ToolTipDynamic).Constant)) ||
                    (ToolTipDynamic is LocalizedConstantValue && !string.IsNullOrEmpty(((LocalizedConstantValue)ToolTipDynamic).LocalizedEntryId.Id.ToString())))
                {
                    return ToolTipDynamic.GetValue(this);
                }
            }

            var actionProvider = ActionHandler as ActionDynamicHandler;

            // Null when the handler is not an ActionDynamicHandler or it has no action data.
            return actionProvider?.ActionData?.GetType().GetDescription();
        }

        private string GetActionTitle()
        {
            // An EmptyValue means a deliberately blank title, so null is returned without any
            // fallback.
            if (ButtonText is EmptyValue<string>)
                return null;

            string buttonText = null;

            if (!ButtonText.IsNullOrEmptyOrDefault())
            {
                buttonText = ButtonText.GetValue(this);
            }
            else
            {
                var actionProvider = ActionHandler as ActionDynamicHandler;
                // Without explicit text, the title is the action type's display name, or the
                // localized default button caption when there is none.
                buttonText =
                    actionProvider?.ActionData?.GetType().GetDisplayName() ??
                    FormsWeb.PrzyciskAkcji;
            }
          
            return buttonText;
        }

        private void ActionClick(object a_sender, EventArgs a_e)
        {
            // The click is not handled here; it is passed to the form container with this button
            // as caller and its handler.
            Form.FormContainer.OnFormDynamicHandler(a_sender, new ActionDataEventArgs()
            {
                CallingControl = this,
                Handler = this.ActionHandler,
            });
        }

        protected override DataRecord GetCtlTreeRecord(System.Collections.Generic.HashSet<string> a_referencedPaths)
        {
            var ctlRec = base.GetCtlTreeRecord(a_referencedPaths);
            // Each value is wrapped in a lambda, so dynamic values such as IsDisabled and
            // ButtonText are evaluated only if FillCtlTree invokes them.
            FillCtlTree(ctlRec, a_referencedPaths, new Dictionary<string, Func<object>>
                {
                    {"Id", () => Id},
                    {"TabOrder", () => TabOrder},
                    {"IconId", () => IconId},
                    {"IsDisabled", () => Definition.IsDisabled.GetValueOrDefault(this, false)},
                    {"ButtonText", () => ButtonText?.GetValue(this)},
                    {"ToolTipDynamic", () => ToolTipDynamic?.GetValue(this)},
                    {"ReadOnlyVisibility", () => ReadOnlyVisibility},
                });
            return ctlRec;
        }
    }
}
