/*
 * Binds a form field to a data-source path: the generic subclass creates the inner web control,
 * and concrete subclasses fill and read it. Each request the value is loaded into that control
 * during Page_PreRenderComplete. During OnPreRender it is written back through DataAccess, until
 * the form reaches the DataSetted state. Whether a value is read, saved or validated depends on
 * the WasRendered, WasPartialRendered and WasEnabled flags and on the parent's hierarchy update
 * panel. OnLoad and RaisePostBackEvent send client-side postbacks that target the inner control
 * back to this wrapper. DataBoundControl<T> adds Kendo event wiring and extra property entries for
 * the control tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Common.Constants;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(DataBoundControlDefinition))]
    public abstract class DataBoundControl : WebBaseControl, IDataBoundControl, IPostBackEventHandler, IFieldValue
    {
        #region Controls

        /// <summary>
        /// Inner input control. InitializeInnerControl builds it, and FillControlCollection adds it
        /// to Controls when it is not null. Attribute forwarding, tab order and event registration
        /// all act on this instance.
        /// </summary>
        protected WebControl m_wcInnerControl;

        #endregion Controls

        #region Fields

        public new DataBoundControlDefinition Definition
        {
            get { return (DataBoundControlDefinition) base.Definition; }
        }

        public VtsPathWrapper DataSource { get; set; }
   
        public DynamicValue<string> Description { get; set; }

        public DynamicValue<bool> IsObligatory { get; set; }

        public DynamicValue<string> IsObligatoryValidationMessage { get; set; }

        /// <summary>
        /// Value of attribute
        /// </summary>
        public object Value
        {
            get
            {
                // If the control was not fully rendered, or was rendered read-only, the posted
                // field holds nothing usable, so the value comes from the data source. Otherwise
                // the value currently held by the inner control is returned.
                if (!WasPartialRendered || !WasRendered || WasEnabled == ReadOnlyMode.True)
                {
	                return DataAccess.GetDescendant<object>(this, DataSource, ParentContainer);
                }

	            return FieldCurrentValue;
            }
        }
        #endregion Fields

        #region Properties

        private bool? m_isObligatory;
        public virtual bool ComputedIsObligatory
        {
            // Resolved once and then cached in m_isObligatory; the setter replaces the cache. When
            // IsObligatory is null the result is false, whatever was set.
            get { return IsObligatory != null && (m_isObligatory ?? (m_isObligatory = IsObligatory.GetValue(this))).Value; }
            set { m_isObligatory = value;}
        }

        #endregion Properties

        /// <summary>
        /// Row index for controls inside a repeated list; -1 means the control is not in a list.
        /// </summary>
        protected int m_nIndex = -1;

        protected DataBoundControl(DataBoundControlDefinition a_boDataBoundControl)
			: base(a_boDataBoundControl)
        {
            DataSource = a_boDataBoundControl.DataSource;
            Description = a_boDataBoundControl.Description;
            IsObligatory = a_boDataBoundControl.IsObligatory;
            IsObligatoryValidationMessage = a_boDataBoundControl.IsObligatoryValidationMessage;
            // Controls bound to a post-action schema object are always read-only; otherwise the
            // definition's mode is used.
            IsReadOnly = a_boDataBoundControl.IsBoundToPostActionSchemaObject ? new ConstantValue<ReadOnlyMode>(ReadOnlyMode.True) : a_boDataBoundControl.IsReadOnly;
			SetReadOnly += SetControlsReadOnly;

            //Add class to attach events to the data bound controls
            CustomAttributes.Add(FormControlUtility.GetMarkDirtyAttribute());
        }

        public override void InnerAddCustomAttributes(string a_key, string a_value)
        {
            if (m_wcInnerControl != null)
            {
                m_wcInnerControl.Attributes.Add(a_key, a_value);
            }
        }

        protected override void Accept(IControlVisitor a_visitor)
        {
            a_visitor.Visit(this);
        }

        protected override void RegisterCustomEvents()
        {
            CustomEventsUtility.RegisterCustomEvents(m_wcInnerControl, CustomEvents);
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            return new List<string> { m_wcInnerControl.ClientID };
        }

        public virtual void InitializeAfterMainControl()
        { 
            // Does nothing by default.
        }

        protected override void FillControlCollection()
        {
            InitializeInnerControl();
            if (m_wcInnerControl != null)
                Controls.Add(m_wcInnerControl);
            InitializeAfterMainControl();
        }

        protected abstract void InitializeInnerControl();
        protected abstract void DisplayValue(object a_oValue);

        protected override void OnPreRender (EventArgs a_e)
        {
            base.OnPreRender(a_e);

            if (m_nIndex >= 0)
            {
                // Stores this control's row index in the form configuration, under the form data
                // source id followed by the "ListDataSource" configuration string.
                var strRelativeToSchemaObject = (string)Form.Configuration.GetData("ListDataSource");
                if (!DynamicValue.IsNullOrEmptyOrDefault(Form.DataSource))
                    Form.Configuration.SetData(Form.DataSource.GetValue(this).Id.ToString() + strRelativeToSchemaObject, m_nIndex);
            }

            // Until the form reports DataSetted, every data-bound control saves its posted value
            // here. Validation failures are swallowed so that the remaining controls still save.
            if (Form.DataState < FormDataStates.DataSetted)
            {
                try
                {
                    SaveOnPostback();
                }
                catch (FieldValidationException)
                {
                    //intentionally do nothing
                }

                // The last data-bound control in the form signals that data setting is finished,
                // with an empty error list.
                if (this == Form.FormControls.LastDataBoundControl)
                {
					Form.OnDataSettingCompleted(new ControlErrorList());
                }
            }

            if (IsIncorect)
            {
                var cell = Parent as Cell;
                if(cell != null)
                    cell.CssClasses.Add("a-state-error");
            }
        }

        /// <summary>
        /// Saves the value of the control on postback. Used if the control is inside the group/list, which is multiplied by the user.
        /// </summary>
        protected internal virtual void SaveOnPostback()
        {
            // Nothing is saved on the first load, or under a forced parent container, or when
            // ShouldBeSaved rejects the control.
            if (Form.FirstTime != true && ParentContainer.IsForced != true && ShouldBeSaved())
                Save();
        }

        public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
        {
            base.Page_PreRenderComplete(a_sender, a_e);
            // The value is displayed before MarkRequired, which needs ComputedIsObligatory.
            DisplayValue();
            MarkRequired();
        }
            
        private void MarkRequired()
        {
            var group = ParentContainer as WebFormGroup;

            if (group == null)
                return;

            var isMarked = group.CssClass.Contains("mark-required");

            if (ComputedIsObligatory)
            {
                if(!isMarked)
                    group.CssClass += " mark-required";
            }
            else if (isMarked)
            {
                // Removing the class leaves the surrounding spaces in CssClass.
                group.CssClass = group.CssClass.Replace("mark-required", string.Empty);
            }
        }

        /// <summary>
        /// Updates the view of the control for the selected scheme version.
        /// </summary>
        protected virtual void DisplayValue()
        {
			// Keeps the posted value on screen instead of reloading it. This happens when the
			// request is a postback, the form was not saved, the control saves normally and is
			// editable, and its update panel is absent, was not rendered, or was rendered this
			// time. In every other case the stored value is reloaded and shown.
			if (Form.FirstTime != true && !Form.Saved && ParentContainer.IsForced != true && ShouldBeSaved() &&
			    ComputedControlReadOnlyMode != ReadOnlyMode.True && (ParentContainer.HierarchyUpdatePanel == null || !ParentContainer.HierarchyUpdatePanel.Rendered || ParentContainer.HierarchyUpdatePanel.WasRendered))
            {
                return;
            }

			var value = DataAccess.GetDescendant<object>(this, DataSource, ParentContainer);
            DisplayValue(value);
        }

        public object FieldValue { get { return FieldCurrentValue; } }

        protected internal abstract object FieldCurrentValue { get; }

        protected virtual void SetControlsReadOnly()
        {
            //do nothing
        }

        protected internal virtual bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            return true;
        }

        protected internal virtual void Save()
        {
            Save(DataSource, FieldCurrentValue, ParentContainer);
        }

        protected internal void Save(VtsPathWrapper dataSource, object value, IDataAccessContext context)
        {
			// Writes only when there is no hierarchy update panel or that panel was rendered in
			// this request, so values from panels left out of a partial postback are not
			// overwritten.
			if (ParentContainer.HierarchyUpdatePanel == null || ParentContainer.HierarchyUpdatePanel.WasRendered)
				DataAccess.SetValue(this, dataSource, value, context);
		}

        public bool ShouldBeSaved()
        {
            // All four conditions must hold, so a hidden, read-only or unbound control is never
            // written back.
            return WasEnabled != ReadOnlyMode.True && WasRendered && WasPartialRendered && DataSource != null;
        }

        public bool ShouldBeValidated()
        {
            return WasRendered && !Definition.IsBoundToPostActionSchemaObject;
        }

        string _postEventArgumentID;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var context = Page.Request;
            // The postback target is the client id of the inner input (ValidClientId), which the
            // page would not route to this wrapper by itself. Registering the wrapper makes the
            // page call RaisePostBackEvent on it, and the argument is captured here for that call.
            if (ValidClientId == context["__EVENTTARGET"])
            {
                _postEventArgumentID = context["__EVENTARGUMENT"];
                Page.RegisterRequiresRaiseEvent(this);
            }
        }

        protected void RaiseEvent(DynamicHandler dynamicHandler, ClientSideEvents a_event)
        {
            // Only the Changed event is forwarded, as a dynamic handler action on the form
            // container; empty handlers and other events are ignored.
            if (dynamicHandler == null || dynamicHandler.IsNullOrEmpty())
                return;

            if (a_event == ClientSideEvents.Changed)
                Form.FormContainer.OnFormDynamicHandler(this, new Common.Web.ActionFramework.ActionDataEventArgs()
                {
                    CallingControl = this,
                    Handler = dynamicHandler
                });
        }

        protected virtual void RaisePostBackEvent(ClientSideEvents a_event)
        { }

        public virtual void RaisePostBackEvent(string a_eventArgument)
        {
            ClientSideEvents eventKind;

            // The captured request argument takes precedence over the passed one. The name must
            // parse to a ClientSideEvents member other than None, for example "Changed".
            if (Enum.TryParse(_postEventArgumentID ?? a_eventArgument, out eventKind) && eventKind != ClientSideEvents.None)
                RaisePostBackEvent(eventKind);
        }

        protected internal virtual string GetAssociatedLabel()
        {
            // Looks for a Label in the same naming container whose AssociatedControlID equals this
            // control's Name, and falls back to Name when none is found or its text is empty.
            var associatedLabel = NamingContainer?.FlattenChildren<Label>()?.FirstOrDefault(c => c.AssociatedControlID == Name);
            if (!string.IsNullOrEmpty(associatedLabel?.ComputedLabelText))
                return associatedLabel.ComputedLabelText;
            return Name;
        }
    }

    public abstract class DataBoundControl<T> : DataBoundControl where T : WebControl, new()
    {
        private T _innerControl;
        private KendoBaseControl _kendoBaseControl;

        private KendoBaseControl KendoBaseControl
        {
            // Cached only when the inner control is a KendoBaseControl; otherwise the cast is
            // repeated on each read and gives null.
            get { return _kendoBaseControl ?? (_kendoBaseControl = _innerControl as KendoBaseControl); }
        }

        public new T InnerCtl
        {
            // The setter fills both fields, so after the constructor they refer to the same
            // instance. Once cached, a later direct assignment to m_wcInnerControl is not seen
            // here.
            get { return _innerControl ?? (_innerControl = (T) m_wcInnerControl); }
            private set
            {
                m_wcInnerControl = value;
                _innerControl = value;
            }
        }

        protected DataBoundControl(DataBoundControlDefinition a_boDataBoundControl)
            : base(a_boDataBoundControl)
        {
            // The inner control is created here, before FillControlCollection runs
            // InitializeInnerControl, which can configure it. Kendo wrappers get a back-reference
            // to this control.
            InnerCtl = new T();

            if (KendoBaseControl != null)
                KendoBaseControl.WrapperControl = this;
        }

        #region Events handles 

        protected override void RegisterCustomEvents()
        {
            // Replaces the base registration through CustomEventsUtility; for inner controls that
            // are not Kendo wrappers no events are registered.
            KendoBaseControl?.RegisterCustomEvents(CustomEvents);
        }

        #endregion Events handles 

        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var data = base.GetCtlTreeRecord(a_referencedPaths);

            // Each entry pairs a property name with a delegate that reads the resolved dynamic
            // value when called; null dynamic values give null.
            FillCtlTree(data, a_referencedPaths, new Dictionary<string, Func<object>>()
            {
                {"IsObligatory", () => IsObligatory?.GetValue(this) },
                {"IsObligatoryValidationMessage", () => IsObligatoryValidationMessage?.GetValue(this) },
                {"IsReadOnly", () => IsReadOnly?.GetValue(this) },
                {"Description", () => Description?.GetValue(this) },
            });
            return data;
        }
    }
}
