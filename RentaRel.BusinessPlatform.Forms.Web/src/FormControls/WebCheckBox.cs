/*
 * Renders a boolean or tristate field through an inner BoolControl and configures it from a
 * checkbox definition. The constructor copies the definition's settings and the control kind to
 * the inner control. FillControlCollection adds that control and, when a change handler exists,
 * routes its postbacks through RaisePostBackEvent to the form container. At PreRenderComplete,
 * dynamic texts are resolved and a confirmation dialog may be added. Validation, state-dependent
 * CSS classes and the control-tree record complete the form-control contract.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.ControlInterfaces;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(CheckBoxDefinition))]
    public class WebCheckBox : DataBoundControl<BoolControl>, ICheckBox, IValidableControl, IStyleProvider, ISupportDynamicConfirmation
    {
        public List<AdditionalFieldValidator> AddValidations { get; set; }
        public DynamicHandler OnElementChangedHandler { get; set; }
        public BoolControlKind ControlKind { get; set; }
        public DynamicValue<string> EmptyValueText { get; set; }
        public DynamicValue<string> AdditionalText { get; set; }
        public int TabOrder { get; set; }

        public DialogBoxControl ConfirmationDialog { get; set; }
        /// <summary>
        /// Dynamic confirmation is offered only for plain boolean checkboxes, not for the tristate
        /// kind.
        /// </summary>
        public bool IsSupportedDynamicConfirmation => ControlKind == BoolControlKind.BOOLEAN;

        /// <summary>
        /// Ties the change handler to the inner control's client id, since ValidClientId resolves
        /// to InnerCtl.ControlId.
        /// </summary>
        public override HandlerControlAssignment[] HandlerControlAssignments =>
            new[] { new HandlerControlAssignment(OnElementChangedHandler, this, ValidClientId) };

        public WebCheckBox(CheckBoxDefinition a_boFieldCheckBox)
            : base(a_boFieldCheckBox)
        {
            AdditionalText = a_boFieldCheckBox.AdditionalText;

            if (a_boFieldCheckBox.CustomEvents != null)
            {
                CustomEvents.AddRange(a_boFieldCheckBox.CustomEvents);
            }

            TabOrder = a_boFieldCheckBox.TabOrder;
            OnElementChangedHandler = a_boFieldCheckBox.OnElementChangedHandler;
            AddValidations = a_boFieldCheckBox.AddValidations;
            ControlKind = a_boFieldCheckBox.ControlKind;
            EmptyValueText = a_boFieldCheckBox.EmptyValueText;

            // The inner control renders according to the kind, so it must get the same value the
            // wrapper uses for validation and confirmation.
            InnerCtl.ControlKind = ControlKind;
        }

        protected override void RegisterCustomEvents()
        {
            InnerCtl.RegisterCustomEvents(CustomEvents);
        }

        /// <summary>
        /// For an ASP.NET CheckBox, InputAttributes land on the rendered input element rather than
        /// the wrapping span. Any other inner control falls back to the base behavior.
        /// </summary>
        public override void InnerAddCustomAttributes(string a_key, string a_value)
        {
            if (m_wcInnerControl is System.Web.UI.WebControls.CheckBox wcCheckBox)
            {
                wcCheckBox.InputAttributes.Add(a_key, a_value);
            }
            else
            {
                base.InnerAddCustomAttributes(a_key, a_value);
            }
        }

        protected override void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        public override String ValidClientId => InnerCtl.ControlId;

        /// <summary>
        /// The current value is the inner control's nullable Checked state, so a tristate box can
        /// report null.
        /// </summary>
        protected internal override object FieldCurrentValue => InnerCtl.Checked;

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, this);
        }

        protected override void InitializeInnerControl()
        {
            //Do nothing - everything is created in control's lib instance constructor
        }

        /// <summary>
        /// Values are written only when a data source is bound. A non-null value is parsed with
        /// bool.Parse, so its text must be "True" or "False", in any case, or parsing throws. Null
        /// leaves the box unset.
        /// </summary>
        protected override void DisplayValue(object a_oValue)
        {
            if (!string.IsNullOrEmpty(DataSource?.DataSource))
            {
                InnerCtl.Checked = a_oValue != null ? bool.Parse(a_oValue.ToString()) : (bool?)null;
            }
        }

        protected override void FillControlCollection()
        {
            base.FillControlCollection(); //creation of the innerCtl
            Controls.Add(InnerCtl);

            // The postback hook is attached only when a non-empty change handler is configured.
            if (OnElementChangedHandler != null && !OnElementChangedHandler.IsNullOrEmpty())
            {
                InnerCtl.PostBackHandler += InnerCtlOnPostBackHandler;
            }
        }

        /// <summary>
        /// Dynamic texts are resolved late, at PreRenderComplete, so they reflect values set during
        /// the request.
        /// </summary>
        public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
        {
            base.Page_PreRenderComplete(a_sender, a_e);
            InnerCtl.AdditionalText = AdditionalText.GetValueOrDefault(this);
            InnerCtl.Description = Description.GetValueOrDefault(this);
            InnerCtl.EmptyValueText = EmptyValueText.GetValueOrDefault(this);

            if (OnElementChangedHandler is ActionDynamicHandler actionDynamicHandler)
            {
                AddConfirmationDialogIfNeeded(actionDynamicHandler);
            }
        }

        private void InnerCtlOnPostBackHandler(object sender, EventArgs eventArgs)
        {
            // The inner control's postback carries no argument of its own, so an empty argument is
            // forwarded.
            RaisePostBackEvent(string.Empty);
        }

        public override void RaisePostBackEvent(string a_eventArgument)
        {
            Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs()
            {
                CallingControl = this,
                Handler = OnElementChangedHandler
            });
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string> { InnerCtl.ControlId };
        }

        protected override void SetControlsReadOnly()
        {
            InnerCtl.ReadOnly = true;
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // The extra condition is true only for a tristate box whose value is null. How it
            // affects the result is left to TryValidateControl.
            return this.TryValidateControl(a_controlValidationCtx, () => ControlKind == BoolControlKind.TRISTATE && Value == null);
        }

        /// <summary>
        /// Free-form styles are ignored. Appearance comes only from SetStateDependentStyle.
        /// </summary>
        public void SetStyle(string a_style)
        {
            return;
        }

        /// <summary>
        /// States other than the three listed add no class.
        /// </summary>
        public void SetStateDependentStyle(ControlState a_state)
        {
            switch (a_state)
            {
                case ControlState.READONLY:
                    InnerCtl.AddClass("k-state-disabled");
                    break;
                case ControlState.INCORRECT:
                    InnerCtl.AddClass("k-invalid");
                    break;
                case ControlState.READONLY_ICONRRECT:
                    InnerCtl.AddClass("k-invalid", "k-state-disabled");
                    break;
            }
        }

        public void AddConfirmationDialogIfNeeded(ActionDynamicHandler actionHandler)
        {
            if (actionHandler.ActionData?.AmIStaticConfirmation() == true)
            {
                // status is "true" only when the box is currently unchecked, and "false" when it
                // is checked or null. Confirming OK sets the client checkbox to that value, so a
                // box that was false becomes checked.
                var status = InnerCtl.Checked?.Equals(false).ToString().ToLower() ?? "false";
                ConfirmationDialog = new DialogBoxControl
                {
                    Type = DialogType.OK,
                    UsePostBackDirectly = true,
                    ElementID = InnerCtl.ControlId,
                    OkAdditionalJs = $"$('#{InnerCtl.ControlId}').prop('checked',{status})",
                    Text = actionHandler.ActionData.ConfirmationText.GetValue(this),
                    Title = Localization.Confirmation
                };
                Controls.Add(ConfirmationDialog);
            }
        }

        /// <summary>
        /// Adds the checkbox-specific settings to the base record, each computed lazily.
        /// </summary>
        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var result = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(
                result,
                a_referencedPaths,
                new Dictionary<string, Func<object>>()
                {
                    {
                        "ControlKind", () => ControlKind.ToString()
                    },
                    {
                        "EmptyValueText", () => EmptyValueText?.GetValue(this)
                    },
                    {
                        "AdditionalText", () => AdditionalText?.GetValue(this)
                    },
                    {
                        "TabOrder", () => TabOrder
                    },
                });

            return result;
        }

    }
}
