/*
 * A web form control that lets the user pick one record of a bound record spec from a Kendo combo
 * box and stores the chosen record id in a relation field. The constructor copies its settings
 * from the definition. InitializeInnerControl registers the record spec with Configuration and
 * then fills the options: each option's text comes from the FieldToDisplay path and its value from
 * the element Id. FieldCurrentValue parses the selected value back into an int for Save, and
 * DisplayValue selects the option whose value matches a given data element's Id. When an
 * element-changed handler is set, pre-render wires a client change postback, which
 * RaisePostBackEvent passes to that handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.Web.SessionResources.DataResources;
using RentaRel.BusinessPlatform.Forms.Web.Reactions;
using VTS2.Base;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Common.ActionFramework;
#pragma warning disable 659

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    /// <summary>
    /// Widget control in which user select a value from predefined list
    /// </summary> 
    [ControlDefinition(typeof(RelationDataComboBoxDefinition))]
    public class WebRelationChangeControl : DataBoundControl<KendoStringComboBoxControl>, IRelationChangeControl, IStyleProvider
    {
        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="a_boRelationElementComboBox">ControlDefinitions.WebRelationChangeControl definition from which this control will be initialized</param>
        public WebRelationChangeControl(RelationDataComboBoxDefinition a_boRelationElementComboBox)
            : base(a_boRelationElementComboBox)
        {
            AdditionalText = a_boRelationElementComboBox.AdditionalText;
            AdditionalLackData = a_boRelationElementComboBox.AdditionalLackData;
            AddValidations = a_boRelationElementComboBox.AddValidations;
            DataSource = a_boRelationElementComboBox.DataSource;
            FieldToDisplay = a_boRelationElementComboBox.FieldToDisplay;
            // A null CustomEvents list on the definition is skipped, so only supplied events are
            // appended.
            if(a_boRelationElementComboBox.CustomEvents != null)
                CustomEvents.AddRange(a_boRelationElementComboBox.CustomEvents);
            TabOrder = a_boRelationElementComboBox.TabOrder;
            OnElementChangedHandler = a_boRelationElementComboBox.OnElementChangedHandler;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reads an object value from the inner control
        /// </summary>
        protected internal override void Save()
        {
            // Writes FieldCurrentValue, which is a parsed int id or null, under the definition's
            // relation id field name into the parent container.
            Save(Definition.FieldRelationIdName, FieldCurrentValue, ParentContainer);
        }
        #endregion

        protected override void SetControlVisibility()
        {
            FormControlUtility.SetControlVisibility(ControlHidingMode, this, m_wcInnerControl);
        }

        protected override void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        /// <summary>
        /// returns list of control id sorted by tab order
        /// </summary>
        /// <returns></returns>
        public override List<string> GetTabOrderSortedControlIds()
        {
            // Only the inner combo's client id is listed, so the control takes a single tab stop;
            // it is an empty string before the inner control exists.
            return new List<string>()
            {
                ValidClientId
            };
        }

        #region properties
        /// <summary>
        /// Handler raised when the selected element changes
        /// </summary>
        public DynamicHandler OnElementChangedHandler { get; set; }

        /// <summary>
        /// Definition of control in properties. Same as a definition given on constructor. Only typed.
        /// </summary>
        public new RelationDataComboBoxDefinition Definition
        {
            get { return (RelationDataComboBoxDefinition)base.Definition; }
        }

        /// <summary>
        /// Determines the displayed field. Should contains with the path from <code>DataSource</code>.
        /// </summary>
        public string FieldToDisplay { get; set; }

        /// <summary>
        /// see <see cref="RelationDataComboBoxDefinition.AdditionalLackData"/>
        /// </summary>
        public DynamicValue<bool> AdditionalLackData { get;set; }

        /// <summary>
        /// see <see cref="RelationDataComboBoxDefinition.AdditionalText"/>
        /// </summary>
        public DynamicValue<string> AdditionalText { get; set; }
        public List<AdditionalFieldValidator> AddValidations { get; set; }

        public int TabOrder { get; set; }

        public override HandlerControlAssignment[] HandlerControlAssignments
        {
            get
            {
                // One assignment binds the element-changed handler to this control, even when the
                // handler is null.
                return new[] {
                    new HandlerControlAssignment(OnElementChangedHandler, this)
                };
            }
        }

        protected internal override object FieldCurrentValue {
            get
            {
                // An empty or non-numeric selection yields null: "42" gives 42, while "" or "abc"
                // gives null.
                if (!string.IsNullOrEmpty(InnerCtl.SelectedValue))
                {
                    int intSelectedValue;

                    if (int.TryParse(InnerCtl.SelectedValue, out intSelectedValue))
                    {
                        return intSelectedValue;
                    }
                }
                return null;
            }
        }
        #endregion

        protected override void DisplayValue(object a_oValue)
        {
            // A null value, or one that is not an IDataElement, yields an empty string, and the
            // existing selection is then left unchanged rather than cleared.
            var sSelectedValue = (a_oValue as IDataElement)?.Id.ToString() ?? string.Empty;
            // The tooltip is only overwritten when a description is configured.
            if (!Description.IsNullOrEmptyOrDefault())
            {
                InnerCtl.ToolTip = Description.GetValue(this);
            }
            if (!string.IsNullOrEmpty(sSelectedValue))
            {
                InnerCtl.SelectedValue = sSelectedValue;
            }
        }

        protected override void SetControlsReadOnly()
        {
            if (InnerCtl != null)
            {
                // Blurring on focus stops the field from keeping client-side focus in addition to
                // being disabled.
                InnerCtl.Attributes.Add("onFocus", "this.blur()");
                InnerCtl.Enabled = false;
            }
        }

        protected override void InitializeInnerControl()
        {
            //Important!!! : otherwise the drop down button will flow away
            CssClass = "CSS_DDNP";
            // The combo stretches to the full width of its container.
            m_wcInnerControl.Width = new Unit(100, UnitType.Percentage);
            var boRecordSpec = Definition.BoundRecord;
            // The bound record spec is stored in Configuration under its version id before the
            // options are filled from the same spec.
            var guidRecordSpecVersion = DmHelper.GetVersionId(boRecordSpec);
            Configuration.SetData(guidRecordSpecVersion, boRecordSpec);
            FillWithData();
        }

        public override string ValidClientId
        {
            get { return InnerCtl != null ? InnerCtl.ClientID : string.Empty; }
        }

        public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
        {
            base.Page_PreRenderComplete(a_sender, a_e);
            // The handler is cast with "as", so a handler that is not an ActionDynamicHandler is
            // passed on as null.
            if (OnElementChangedHandler != null && !OnElementChangedHandler.IsNullOrEmpty())
            {
                InnerCtl.AddDoPostBackEvent(ClientSideEvents.OnChange, OnElementChangedHandler as ActionDynamicHandler);
            }
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // A null Value is the emptiness test handed to TryValidateControl for required-field
            // style checks.
            return this.TryValidateControl(a_controlValidationCtx, () => Value == null);
        }

        protected override void RaisePostBackEvent(ClientSideEvents a_event)
        {
            // Every postback event from the inner combo is dispatched to the element-changed
            // handler, with the client event passed along.
            RaiseEvent(OnElementChangedHandler, a_event);
        }

        public void SetStyle(string a_style)
        {
            InnerCtl.AddClass(a_style);
        }

        public void SetStateDependentStyle(ControlState a_state)
        {
            // States not matched here add no style class.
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
        private void FillWithData()
        {
            // A missing lack-data value counts as false, which keeps the list searchable with no
            // blank text.
            var lacksData = AdditionalLackData.GetValueOrDefault(this, false);
            if (lacksData)
            {
                //if LackData becomes true show additional text and remove the Search from drop down list
                InnerCtl.Searchable = false;
                // The additional text is HTML-encoded before it becomes the blank option's text,
                // because it may come from dynamic data.
                InnerCtl.SetBlankValueText(Page.Server.HtmlEncode(AdditionalText.GetValueOrDefault(this, string.Empty)));
            }
            // Options are appended through InnerCtl.AddOption in the order the elements are
            // returned.
            DoActionForEachElement(InnerCtl.AddOption);
        }

        private void DoActionForEachElement(Func<string, string, KendoDropDownListItem> action)
        {
            var recordSpec = Definition.BoundRecord;
            // The field path is made relative to the data source by removing the DataSource path
            // and any leading separators. For example, if '.' is a separator, DataSource "A.B" and
            // FieldToDisplay "A.B.Name" give "Name". Replace removes every occurrence, not just a
            // leading one.
            var fieldName = FieldToDisplay.Replace(DataSource.DataSource, "")
                                  .TrimStart(VtsPathWrapper.Separators);
            var elements = DmHelper.GetDataElements(recordSpec);
            foreach (var element in elements)
            {
                var fieldValue = element.Get(fieldName);
                string text;
                // For a dictionary record, the item's DictionaryItem.Name is shown, with the
                // element's ToString used when that name is null or empty.
                if (fieldValue is IDataElement index &&
                    index.RecordSpec.IsDictionary)
                {
                    var valueFieldName = index.Get("DictionaryItem.Name");
                    text = !string.IsNullOrEmpty(valueFieldName?.ToString()) ?
                        valueFieldName.ToString() : index.ToString();
                }
                else
                {
                    // A null field value produces an empty option text.
                    text = fieldValue?.ToString() ?? string.Empty;
                }
                // The text is passed first and the element Id second as the option value, which is
                // the value FieldCurrentValue parses and DisplayValue matches.
                action.Invoke(text, element.Id.ToString());
            }
        }


        #region State

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var record = base.GetCtlTreeRecord(a_referencedPaths);
            // Adds this control's own settings to the base state record; dynamic values are
            // evaluated for this control, and they are null when the property itself is null.
            FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                { nameof(TabOrder), () => TabOrder },
                { nameof(FieldToDisplay), () => FieldToDisplay },
                { nameof(AdditionalLackData), () => AdditionalLackData?.GetValue(this) },
                { nameof(AdditionalText), () => AdditionalText?.GetValue(this) },
            });
            return record;
        }

        #endregion
    }
}
