/*
 * Wraps a Kendo slider as a data-bound form control whose settings come from a slider definition
 * and are mostly dynamic values resolved against the control at render time. The constructor
 * copies the definition. OnPreRender pushes the resolved settings into the inner control's
 * options, and Page_PreRenderComplete links an optional related text box and wires the change
 * handler. Posted text is turned back into a typed value through FieldCurrentValue. With the
 * DecimalPercent data type, values are shown multiplied by 100 and stored divided by 100, both
 * here and in the RelatedControlAction methods used by the related text box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Forms.DataBindings;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Form.Enums;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.VersionServer.Library.Enum;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{

    [ControlDefinition(typeof(SliderControlDefinition))]
    public class WebSliderControl : DataBoundControl<KendoSliderControl>, ISliderControlDefinition, IValidableControl, IContainRelatedControl
    {

        #region Properties

        /// <summary>
        /// Resolved in the constructor from the definition's type name, and separate from the
        /// explicit string DestinationType of the interface, which the constructor never sets.
        /// </summary>
        public Type DestinationType { get; }

        public override string ValidClientId => InnerCtl.ClientID;
        /// <summary>
        /// Ties the OnChanged handler to the inner slider's client id, so client events of the
        /// inner control reach this control's handler.
        /// </summary>
        public override HandlerControlAssignment[] HandlerControlAssignments => new HandlerControlAssignment[]
                                                                             {
                                                                                 new HandlerControlAssignment(OnChanged, this, ValidClientId)
                                                                             };

        protected internal override object FieldCurrentValue
        {
            get
            {
                // Gives null when the slider has no text, or when no destination type could be
                // resolved while a related text box is set.
                if (string.IsNullOrEmpty(InnerCtl.Text) || DestinationType == null && !string.IsNullOrEmpty(RelatedTextBoxControlName))
                {
                    return null;
                }

                // Both ',' and '.' become the current UI culture's decimal separator, so "12.5" and
                // "12,5" parse alike. Text with a thousands separator ends up with two separators
                // and will not parse.
                char decimalSeparator = Convert.ToChar(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator);
                string normalizedText = InnerCtl.Text.Replace(',', decimalSeparator).Replace('.', decimalSeparator);

                // The conversion uses the current UI culture, as does the separator above, so
                // fractions parse.
                object correctValue = Convert.ChangeType(normalizedText, DestinationType ?? typeof(int), System.Globalization.CultureInfo.CurrentUICulture.NumberFormat);
                // The parsed value is scaled back to a fraction: with a Decimal destination type,
                // text "25" becomes 25 and is returned as 0.25.
                return DataType == SliderDataType.DecimalPercent ? (decimal)correctValue / 100 : correctValue;
            }
        }

        /// <summary>
        /// SmallStep specific of WebSliderControl
        /// </summary>
        public DynamicValue<decimal> SmallStep { get; set; }

        /// <summary>
        /// LargeStep specific of WebSliderControl
        /// </summary>
        public DynamicValue<decimal> LargeStep { get; set; }

        /// <summary>
        /// Min specific of WebSliderControl
        /// </summary>
        public DynamicValue<decimal> Min { get; set; }

        /// <summary>
        /// Max specific of WebSliderControl
        /// </summary>
        public DynamicValue<decimal> Max { get; set; }

        /// <summary>
        /// Orientation specific of WebSliderControl
        /// </summary>
        public DynamicValue<KendoControlOrientation> Orientation { get; set; }

        /// <summary>
        /// RelatedTextBoxControlName specific of WebSliderControl
        /// </summary>
        public string RelatedTextBoxControlName { get; set; }

        /// <summary>
        /// DataType specific of WebSliderControl
        /// </summary>
        public SliderDataType DataType { get; set; }

        /// <summary>
        /// ShowButtons specific of WebSliderControl
        /// </summary>
        public DynamicValue<bool> ShowButtons { get; set; }

        /// <summary>
        /// TickPlacement specific of WebSliderControl
        /// </summary>
        public SliderTickPlacement TickPlacement { get; set; }

        /// <summary>
        /// DestinationType specific of WebSliderControl
        /// </summary>
        string ISliderControlDefinition.DestinationType { get; set; }

        /// <summary>
        /// Validation possibility specific of WebSliderControl
        /// </summary>
        public List<AdditionalFieldValidator> AddValidations { get; set; } = new List<AdditionalFieldValidator>();

        /// <summary>
        /// DisableRelatedControl specific of WebSliderControl
        /// </summary>
        public DynamicValue<bool> DisableRelatedControl { get; set; }

        public DynamicHandler OnChanged { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Copies all settings from the definition once; the dynamic values are only evaluated
        /// later, in OnPreRender and GetCtlTreeRecord.
        /// </summary>
        public WebSliderControl(SliderControlDefinition definition) : base(definition)
        {
            AddValidations = definition.AddValidations;

            SmallStep = definition.SmallStep;
            LargeStep = definition.LargeStep;
            Min = definition.Min;
            Max = definition.Max;
            Orientation = definition.Orientation;
            RelatedTextBoxControlName = definition.RelatedTextBoxControlName;
            DataType = definition.DataType;
            ShowButtons = definition.ShowButtons;
            TickPlacement = definition.TickPlacement;
            OnChanged = definition.OnChanged;
            DisableRelatedControl = definition.DisableRelatedControl;

            CustomEvents = definition.CustomEvents;
            // The definition's name is prefixed with "System.", so "Decimal" resolves to
            // System.Decimal. An unknown name resolves to null, and FieldCurrentValue then falls
            // back to int.
            DestinationType = Type.GetType(@"System." + definition.DestinationType);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Formats with the current UI culture, the same culture FieldCurrentValue parses with, so
        /// shown text converts back. A null value clears the text.
        /// </summary>
        protected override void DisplayValue(object a_oValue)
        {
            InnerCtl.Text = a_oValue != null
                ? Convert.ToString(a_oValue, System.Globalization.CultureInfo.CurrentUICulture.NumberFormat)
                : null;
        }

        protected override void RegisterCustomEvents()
        {
            InnerCtl.RegisterCustomEvents(CustomEvents);
        }

        /// <summary>
        /// For DecimalPercent, strips spaces and underscores before parsing and divides by 100, so
        /// "1 250" is stored as 12.5 converted to T. A null value stays null. Other data types pass
        /// the value through unchanged.
        /// </summary>
        public object RelatedControlActionOnSave<T>(object value)
        {
            if (DataType == SliderDataType.DecimalPercent)
            {
                if (value == null)
                {
                    return null;
                }
                return Convert.ChangeType(decimal.Parse(value.ToString().Replace(" ", string.Empty).Replace("_", string.Empty)) / 100, typeof(T));
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Mirrors RelatedControlActionOnSave: for DecimalPercent, a stored 0.25 becomes 25
        /// converted to T for display in the related control. Null and other data types are
        /// returned as given.
        /// </summary>
        public object RelatedControlActionOnLoad<T>(object value)
        {
            if (DataType == SliderDataType.DecimalPercent)
            {
                return value == null
                    ? value
                    : Convert.ChangeType(decimal.Parse(value.ToString().Replace(" ", string.Empty).Replace("_", string.Empty)) * 100, typeof(T));
            }
            else
            {
                return value;
            }
        }

        protected override void InitializeInnerControl()
        {

        }


        /// <summary>
        /// Evaluates each dynamic setting against this control just before rendering, so the slider
        /// reflects the current form state, then lets the base render continue.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            AddValidations = AddValidations;
            InnerCtl.Options.SmallStep = SmallStep.GetValue(this);
            InnerCtl.Options.LargeStep = LargeStep.GetValue(this);
            InnerCtl.Options.Min = Min.GetValue(this);
            InnerCtl.Options.Max = Max.GetValue(this);
            InnerCtl.Options.Orientation = Orientation.GetValue(this);
            InnerCtl.Options.ShowButtons = ShowButtons.GetValue(this);
            InnerCtl.Options.TickPlacement = TickPlacement;
            InnerCtl.Options.DataType = DataType;
            InnerCtl.Options.DisableRelatedControl = DisableRelatedControl.GetValue(this);
            base.OnPreRender(e);
        }

        protected override void SetControlsReadOnly()
        {
            InnerCtl.Options.ReadOnly = true;
        }

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl);
        }

        /// <summary>
        /// Left empty so that no wrapping tag is written around the inner slider's markup.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        /// <summary>
        /// Every client-side postback event from the slider is forwarded to the OnChanged handler.
        /// </summary>
        protected override void RaisePostBackEvent(ClientSideEvents a_event)
        {
            RaiseEvent(OnChanged, a_event);
        }

        /// <summary>
        /// Runs after pre-rendering, so the related control and the current values are in place
        /// before the link and the initial value are resolved.
        /// </summary>
        public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
        {
            base.Page_PreRenderComplete(a_sender, a_e);

            GetAssociatedTextBoxControl();

            if (OnChanged != null && !OnChanged.IsNullOrEmpty())
            {
                // The change handler fires on Blur, not on every slider movement.
                InnerCtl.AddDoPostBackEvent(ClientSideEvents.Blur, OnChanged as ActionDynamicHandler);
            }
        }

        /// <summary>
        /// Finds the related text box, stores its client id in the slider options, and sets the
        /// slider's starting value from it. For DecimalPercent, the bound data value takes
        /// precedence.
        /// </summary>
        private void GetAssociatedTextBoxControl()
        {
            WebBaseControl relatedControl = null;
            string initialValue = InnerCtl.Text;

            if (!string.IsNullOrEmpty(RelatedTextBoxControlName)
                && Form.FormControls.Any(x => x.Name == RelatedTextBoxControlName && x.ParentSubForm == ParentSubForm))
            {
                // Only controls in the same sub-form with the configured name are candidates.
                var query = Form.FormControls.Where(x => x.Name == RelatedTextBoxControlName && x.ParentSubForm == ParentSubForm);

                if (query != null && query.Count() == 1)
                {
                    relatedControl = query.First();
                }
                else
                {
                    // Several matches mean the control is repeated in the rows of a list, so the
                    // walk climbs to the nearest recurring-list container.
                    WebBaseContainer rowPanelControl = ParentContainer;
                    while (rowPanelControl != null && !(rowPanelControl is IRecurringListControl))
                    {
                        rowPanelControl = rowPanelControl.ParentContainer;
                    }

                    if (rowPanelControl != null && rowPanelControl is IRecurringListControl)
                    {
                        string baseListPanelId = (rowPanelControl as IRecurringListControl).GetBasePanelControlUniqueID(this.UniqueID);
                        // Picks the match that sits in the same list row as this slider, found by
                        // comparing base panel ids.
                        relatedControl = query.First(x => (rowPanelControl as IRecurringListControl).GetBasePanelControlUniqueID(x.UniqueID) == baseListPanelId);
                    }
                }

                InnerCtl.Options.RelatedTextBoxControlName = relatedControl.ValidClientId;
                // A related control with a value overrides the slider's own text as the starting
                // value.
                if ((relatedControl as DataBoundControl).FieldCurrentValue != null)
                {
                    initialValue = (relatedControl as DataBoundControl).FieldCurrentValue.ToString();
                }
            }

            if (InnerCtl.Options.DataType == SliderDataType.DecimalPercent)
            {
                // The bound data value, when present, replaces any value taken from the related
                // control.
                var relatedFieldValue = DataAccess.GetDescendant<object>(this, DataSource, ParentContainer);
                if (relatedFieldValue != null)
                {
                    initialValue = relatedFieldValue.ToString();
                }

                if (!string.IsNullOrEmpty(initialValue) && decimal.TryParse(initialValue, out decimal correctInitialValue))
                {
                    // Shows the stored fraction as a percentage: 0.25 is displayed as 25.
                    DisplayValue(correctInitialValue * 100);
                }
            }
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // The control counts as empty for validation when Value is null.
            return this.TryValidateControl(a_controlValidationCtx, () => Value == null);
        }

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            DataRecord record = base.GetCtlTreeRecord(a_referencedPaths);

            // Adds the slider settings to the control-tree record. Each entry is a deferred
            // lambda, and unset dynamic values yield null.
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                {nameof(SmallStep), () => SmallStep?.GetValue(this) },
                {nameof(LargeStep), () => LargeStep?.GetValue(this) },
                {nameof(Min), () => Min?.GetValue(this) },
                {nameof(Max), () => Max?.GetValue(this) },
                {nameof(Orientation), () => Orientation.IsNullOrEmpty() ? null : Orientation.GetValue(this).ToString() },
                {nameof(ShowButtons), () => ShowButtons?.GetValue(this) },
                {nameof(TickPlacement), () => TickPlacement.ToString() },
                {nameof(DestinationType), () => DestinationType?.FullName },
                {nameof(RelatedTextBoxControlName), () => RelatedTextBoxControlName },
                {nameof(DataType), () => DataType.ToString() },
                {nameof(DisableRelatedControl), () => DisableRelatedControl?.GetValue(this) }
            });

            return record;
        }

        #endregion
    }
}
