namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using RentaRel.BusinessPlatform.Common.DynamicValues;
    using RentaRel.BusinessPlatform.Common.Web;
    using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
    using RentaRel.BusinessPlatform.Forms.Attributes;
    using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
    using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
    using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
    using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
    using RentaRel.BusinessPlatform.Forms.Web.Utility;
    using RentaRel.BusinessPlatform.Forms.Web.Validation;
    using System.Collections.Generic;
    using RentaRel.BusinessPlatform.Common.ActionFramework;
    using RentaRel.BusinessPlatform.Common.Enums;

    /// <summary>
    /// Definition of generic textual input text box
    /// </summary>
    /// <typeparam name="T">Type of inner control (TextBox/MaskedTextBox)</typeparam>
    [ControlDefinition(typeof(TextBoxDefinition))]
    public abstract class WebTextBox<T> : DataBoundControl<T>, ITextBox, IStyleProvider 
        where T : KendoBaseControl, new()
    {
        /// <summary>
        /// Flag which indicates whether the control is currently empty
        /// This flag is evaluated differently for different controls
        /// </summary>
        /// <returns>Flag which indicates whether the control is currently empty</returns>
        protected abstract bool IsContentEmpty();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fieldTextBoxBase">Base text box definition</param>
        protected WebTextBox(TextBoxDefinition fieldTextBoxBase) : base(fieldTextBoxBase)
        {
            // Custom events are appended only when the definition supplies a list; a null list
            // leaves the base collection as it is.
            if (fieldTextBoxBase.CustomEvents != null)
            {
                this.CustomEvents.AddRange(fieldTextBoxBase.CustomEvents);
            }

            // The definition values are copied once here, so later changes to the definition do
            // not reach this control.
            this.TabOrder = fieldTextBoxBase.TabOrder;
            this.OnChanged = fieldTextBoxBase.OnChanged;
            this.AutoComplete = fieldTextBoxBase.AutoComplete;
        }

        /// <summary>
        /// Changed event
        /// </summary>
        public DynamicHandler OnChanged { get; set; }

        /// <summary>
        /// Flag determining whether auto completion is enabled
        /// </summary>
        public bool AutoComplete { get; set; }

        /// <summary>
        /// Tab order number of the control
        /// </summary>
        public int TabOrder { get; set; }

        /// <summary>
        /// Property containing a collection of background assignments of controls
        /// </summary>
        public override HandlerControlAssignment[] HandlerControlAssignments
        {
            get
            {
                // The change handler is always registered against the inner control's client id,
                // even when OnChanged is null.
                return new[]{new HandlerControlAssignment(this.OnChanged, this, this.ValidClientId)};
            }
        }

        /// <summary>
        /// Valid tag of current control
        /// </summary>
        protected override HtmlTextWriterTag ValidTag
        {
            // The tag comes from the inner Kendo control, since the wrapper itself renders no
            // element of its own.
            get { return InnerCtl.ValidTag; }
        }

        /// <summary>
        /// Function which sets internal control read only value
        /// </summary>
        protected override void SetControlsReadOnly()
        {
            // InnerCtl may not exist yet when read-only is applied, so the call is skipped rather
            // than failing.
            if (InnerCtl != null)
            {
                InnerCtl.Enabled = false;
            }
        }

        /// <summary>
        /// Accepts a visitor instance by the visitor pattern
        /// </summary>
        /// <param name="visitor">Visitor instance</param>
        protected override void Accept(IControlVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Valid client id of the text box based input control
        /// </summary>
        public override string ValidClientId
        {
            // Client-side code and postbacks address the inner input, not this wrapper, so every
            // client id lookup goes through InnerCtl.
            get { return InnerCtl.ValidClientId; }
        }

        /// <summary>
        /// Sets visibility of control
        /// </summary>
        protected override void SetControlVisibility()
        {
            // Hiding is applied to both the wrapper and the inner control so the hiding mode
            // covers the rendered input.
            FormControlUtility.SetControlVisibility(this.ControlHidingMode, this, this.InnerCtl);
        }

        /// <summary>
        /// Method used for filling the control collection of the text box control
        /// </summary>
        protected override void FillControlCollection() 
        {
            base.FillControlCollection();
        }

        /// <summary>
        /// Validates current field
        /// </summary>
        /// <param name="a_controlValidationCtx">Validation context containing tab order sorted control ids</param>
        /// <returns>True if valid, otherwise false</returns>
        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // Emptiness is checked by the subclass, because a masked box and a plain box decide
            // differently when they hold no value.
            return this.TryValidateControl(a_controlValidationCtx, this.IsContentEmpty);
        }

        /// <summary>
        /// Gets the tab order sorted control ids
        /// </summary>
        /// <returns>List of control client ids</returns>
        public override List<string> GetTabOrderSortedControlIds()
        {
            // Only the inner input takes part in tab order, so the list always has exactly one id.
            return new List<string> { this.InnerCtl.ValidClientId };
        }

        /// <summary>
        /// Sets a css class style on this control
        /// </summary>
        /// <param name="a_style">New css style</param>
        public virtual void SetStyle(string a_style)
        {
            // The cast assumes the inner control derives from StylableControl; any other type
            // gives null and the next line throws.
            StylableControl ctl = this.InnerCtl;
            ctl.AddClass(new [] { a_style });

            // The parent type is passed down so the inner control can style itself by the kind of
            // wrapper that holds it.
            ctl.SetParentControlType(this.GetType());
        }

        /// <summary>
        /// Sets a custom style associated with the specified control state
        /// </summary>
        /// <param name="a_state">Control state</param>
        public virtual void SetStateDependentStyle(ControlState a_state)
        {
            StylableControl ctl = this.InnerCtl;
            // States not listed here add no class, so the control keeps its current styling.
            switch (a_state)
            {
                case ControlState.READONLY:
                    ctl.AddClass(new[] { "k-state-disabled" });
                    break;
                case ControlState.INCORRECT:
                    ctl.AddClass(new[] { "k-invalid" });
                    break;
                case ControlState.READONLY_ICONRRECT:
                    // The combined state adds both classes, so read-only and invalid styling show
                    // together.
                    ctl.AddClass(new[] { "k-state-disabled", "k-invalid" });
                    break;
            }
        }

        /// <summary>
        /// Prepares the inner control before rendering
        /// </summary>
        /// <param name="a_sender">Event sender</param>
        /// <param name="a_e">Event arguments</param>
        public override void Page_PreRenderComplete(object a_sender, System.EventArgs a_e)
        {
            // Base pre-render runs first so the inner control is fully prepared before the tooltip
            // and attributes are added.
            base.Page_PreRenderComplete(a_sender, a_e);

            // The tooltip is set only when a description is configured, so a default description
            // leaves the existing tooltip unchanged.
            if (!Description.IsNullOrEmptyOrDefault())
            {
                this.InnerCtl.ToolTip = this.Description.GetValue(this);
            }

            // With autocomplete off the browser is told not to offer stored values, and the extra
            // class marks the input for matching styling.
            if (!this.AutoComplete)
            {
                this.InnerCtl.Attributes.Add("autocomplete", "off");
                (this.InnerCtl as StylableControl).AddClass(new[] { "k-secret-data" });
            }

            // Without a usable change handler no postback script is attached, so editing the box
            // stays on the client.
            if (this.OnChanged == null || this.OnChanged.IsNullOrEmpty())
            {
                return;
            }

            // The handler is passed as an ActionDynamicHandler; a handler of another type arrives
            // as null.
            this.InnerCtl.AddDoPostBackEvent(ClientSideEvents.OnChanged, this.OnChanged as ActionDynamicHandler);
        }

        /// <summary>
        /// Renders the begin tag of the web control
        /// </summary>
        /// <param name="writer">HTML text writer</param>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
            // Intentionally left blank, since TextBoxes don't have any of the begin tag or end tag
            // We eliminate default behavior by overriding this method
        }

        /// <summary>
        /// Renders the end tag of the web control
        /// </summary>
        /// <param name="writer">HTML text writer</param>
        public override void RenderEndTag(HtmlTextWriter writer)
        {
            // Intentionally left blank, since TextBoxes don't have any of the begin tag or end tag
            // We eliminate default behavior by overriding this method
        }

        /// <summary>
        /// A method which raises a client side event by the specified type, if corresponding action handler exists
        /// </summary>
        /// <param name="a_event">Client side event type</param>
        protected override void RaisePostBackEvent(ClientSideEvents a_event)
        {
            // Every client-side event raised by this control is routed to the single OnChanged
            // handler.
            RaiseEvent(this.OnChanged, a_event);
        }
    }
}
