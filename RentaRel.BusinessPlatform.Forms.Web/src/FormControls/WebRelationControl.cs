/*
 * Binds a relation field to a single selected element, keeping the chosen element id as text in a
 * hidden field and offering a change button and a delete button. The change button's client click
 * opens a list popup whose callback hands the pick to HandleRelationChange and reveals the delete
 * button; the delete button shows a confirm dialog that passes '-1' and posts back. On postback,
 * AscribeElement or the delete path raises the cancellable Changing or Deleting event, calls Save,
 * runs the configured form handler, then raises Changed or Deleted. A fresh key made in each
 * OnPreRender is kept in ViewState and given to the popup as RelationElementKey, and
 * AscribeElement looks that key up in Session. Rights are resolved once per instance; without them
 * the buttons are hidden and Save throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Data;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Data;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Web.Resources;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Lists.ActionData;
using RentaRel.VersionServer;
using VPublicModel = RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces.IDataAccessContext;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using MappingsMechanismBLL.Mappings;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.WebControlExtensions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.Framework;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.BackupRestore;
using RentaRel.BusinessPlatform.Forms.BoundControls.GridControlInterfaces;
using VPathWrapper = RentaRel.BusinessPlatform.Common.Serialization.VtsPathWrapper;
using static RentaRel.BusinessPlatform.Common.DynamicValues.DynamicValue;


namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    /// <summary>
    /// Represents a web implementation of a relation control.
    /// </summary>
    [ControlDefinition(typeof (RelationDataControlDefinition))]
    public class WebRelationControl : DataBoundControl, IRelationControl
    {
        #region Fields
        /// <summary>
        /// ViewState key for the per-render relation key; AscribeElement and OpenListScript read it
        /// back and use its text as a Session key.
        /// </summary>
        const string REL_GUID = "relGuid";
        /// <summary>
        /// CSS class that hides the delete button while leaving it in the markup, so the popup
        /// callback can reveal it by removing the class and the confirm script can hide it again on
        /// the client.
        /// </summary>
        const string InvisibleClass = "a-invisible";
        /// <summary>
        /// Holds the selection as text: a positive id for a chosen element, '-1' after a
        /// client-side removal, or any string for text-typed fields. It is the only source for
        /// FieldCurrentValue and Save.
        /// </summary>
        private readonly HiddenField m_hfSelectedElement = new HiddenField();
        /// <summary>
        /// Created in InitializeInnerControl and null before it, which is why several members below
        /// use null checks.
        /// </summary>
        private ActionDataButton m_btChange, m_btDelete;

        /// <summary>
        /// New Guid on every OnPreRender; sent to the popup as RelationElementKey and mirrored in
        /// ViewState under REL_GUID.
        /// </summary>
        public Guid m_relationElementKey;

        /// <summary>
        /// Cache for HasRights; null means the rights check has not run yet for this instance.
        /// </summary>
        private bool? hasRights;
        #endregion

        /// <summary>
        /// Narrows the base definition to the relation-specific type; the cast throws if the base
        /// holds another definition type.
        /// </summary>
        public new RelationDataControlDefinition Definition => (RelationDataControlDefinition) base.Definition;

        #region Events
        /// <summary>
        /// Raised before a new id is applied; AscribeElement stops before Save when a listener
        /// clears the args' Continue flag.
        /// </summary>
        public event EventHandler<FieldRelationDataEventArgs> RelationElementChanging;

        public event EventHandler<FieldRelationDataEventArgs> RelationElementChanged;

        /// <summary>
        /// Raised before removal; both DeleteButtonClick and the RemoveValue postback stop when
        /// Continue is false.
        /// </summary>
        public event EventHandler<FieldRelationDataEventArgs> RelationElementDeleting;

        public event EventHandler<FieldRelationDataEventArgs> RelationElementDeleted;
        #endregion

        #region RactionFM_WebControlsFactory_JavaScriptSearch_BoolProp

        #region Properties
        public Parameters Parameters { get; set; }

        
        /// <summary>
        /// Pairs each dynamic handler with its button; the array is built on every get, so before
        /// InitializeInnerControl the button entries are null.
        /// </summary>
        public override HandlerControlAssignment[] HandlerControlAssignments
        {
            get
            { 
                HandlerControlAssignment[] assignments =
                {
                    new HandlerControlAssignment(OnElementChangedHandler, m_btChange, null),
                    new HandlerControlAssignment(OnElementDeletedHandler, m_btDelete, null),
                };

                return assignments;
            }
        }
        

        #region forClientScripts
        /// <summary>
        /// Defines if whole form should be saved when relation is removed or changed.
        /// </summary>
        public bool CauseSave { get; set; }

        /// <summary>
        /// Defines if delete button can be shown.
        /// </summary>
        public bool DeleteVisible { get; set; }

        /// <summary>
        /// Gets or sets an identifier of a list.
        /// </summary>
        public VersionId ListId { get; set; }

        /// <summary>
        /// Gets a message, which is presented to user, when selecting a different relation element.
        /// </summary>
        public DynamicValue<string> UserAnnouncement { get; set; }

        /// <summary>
        /// Gets a message, which is presented to user, when deleting relation element
        /// </summary>
        public DynamicValue<string> ElementDeletedMessage { get; set; }


        #endregion

        #endregion

        public int TabOrder { get; set; }

        #region ActionButtonProperties

        /// <summary>
        /// Gets a caption of a change button.
        /// </summary>
        public DynamicValue<string> ChangeButtonCaption { get; set; }

        /// <summary>
        /// Gets a caption of a delete button.
        /// </summary>
        public DynamicValue<string> DeleteButtonCaption { get; set; }

        /// <summary>
        /// Gets an identifier of a change button image.
        /// </summary>
        public Guid? ChangeButtonImageId { get; set; }

        /// <summary>
        /// Gets an identifier of a delete button image.
        /// </summary>
        public Guid? DeleteButtonImageId { get; set; }

        /// <summary>
        /// Gets explanation for what does change button do.
        /// </summary>
        public DynamicValue<string> ChangeButtonTooltip { get; set; }
        /// <summary>
        /// Gets explanation for what does delete button do.
        /// </summary>
        public DynamicValue<string> DeleteButtonTooltip { get; set; }

        public DynamicValue<string> ChangeButtonStyle { get; set; }
        public DynamicValue<string> DeleteButtonStyle { get; set; }

        #endregion

        public MappingsCollectionList Mappings { get; set; }

        #region DynamicValues
        public DynamicHandler OnElementChangedHandler { get; set; }

        public DynamicHandler OnElementDeletedHandler { get; set; }

        public DynamicValue<VersionId> Right { get; set; }

        #region PopupProperties

        public PopupType PopupType { get; set; }

        public bool ShowListActionPanel { get; set; }

        public DynamicValue<string> PopupTitle { get; set; }

        public DynamicValue<int> ParentId { get; set; }

        #endregion

        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of <see cref="WebRelationControl" />
        /// </summary>
        /// <param name="a_boFieldRelationData">The control data.</param>
        public WebRelationControl(RelationDataControlDefinition a_boFieldRelationData)
            : base(a_boFieldRelationData)
        {
            // Copies the definition's settings into settable properties, so code working on this
            // instance can change them without writing to the definition object.
            CauseSave = a_boFieldRelationData.CauseSave;
            DeleteVisible = a_boFieldRelationData.DeleteVisible;
            ListId = a_boFieldRelationData.ListId;
            UserAnnouncement = a_boFieldRelationData.UserAnnouncement;
            ElementDeletedMessage = a_boFieldRelationData.ElementDeletedMessage;
            TabOrder = a_boFieldRelationData.TabOrder;

            // CustomEvents is appended only when the definition supplies a list; a null list
            // leaves the inherited collection unchanged.
            if (a_boFieldRelationData.CustomEvents != null)
            {
                CustomEvents.AddRange(a_boFieldRelationData.CustomEvents);
            }

            ChangeButtonCaption = a_boFieldRelationData.ChangeButtonCaption;
            DeleteButtonCaption = a_boFieldRelationData.DeleteButtonCaption;
            ChangeButtonImageId = a_boFieldRelationData.ChangeButtonImageId;
            DeleteButtonImageId = a_boFieldRelationData.DeleteButtonImageId;
            ChangeButtonTooltip = a_boFieldRelationData.ChangeButtonTooltip;
            DeleteButtonTooltip = a_boFieldRelationData.DeleteButtonTooltip;
            Mappings = a_boFieldRelationData.Mappings;
            Right = a_boFieldRelationData.Right;
            OnElementChangedHandler = a_boFieldRelationData.OnElementChangedHandler;
            OnElementDeletedHandler = a_boFieldRelationData.OnElementDeletedHandler;
            PopupType = a_boFieldRelationData.PopupType;
            ShowListActionPanel = a_boFieldRelationData.ShowListActionPanel;
            PopupTitle = a_boFieldRelationData.PopupTitle;
            ParentId = a_boFieldRelationData.ParentId;
            DeleteButtonStyle = a_boFieldRelationData.DeleteButtonStyle;
            ChangeButtonStyle = a_boFieldRelationData.ChangeButtonStyle;

            Parameters = a_boFieldRelationData.Parameters;
        }
        #endregion

        /// <summary>
        /// Resolves Right once and caches the result: no configured right (null) grants access
        /// without calling CheckRights, otherwise IRightsClient.CheckRights decides. Example: a
        /// right id the user lacks gives false, which hides both buttons and makes Save throw.
        /// </summary>
        private bool HasRights
        {
            get
            {
                if (!hasRights.HasValue)
                {
                    var rightsClient = ObjectBuilder.GetInstance<IRightsClient>();
                    VersionId right = Right.GetValueOrDefault(this, null);
                    if ((right == null) || (rightsClient.CheckRights(right.Id)))
                    {
                        hasRights = true;
                    }
                    else
                    {
                        hasRights = false;
                    }
                }

                return hasRights.Value;
            }
        }

        /// <summary>
        /// Skipped without rights, so the buttons keep the Visible=false set in
        /// InitializeInnerControl.
        /// </summary>
        protected override void SetControlVisibility()
        {
            if (HasRights)
            {
                FormControlUtility.SetControlVisibility(ControlHidingMode, 
                    this,
                    m_btChange,
                    m_btDelete
                );
            }
        }

        #region Methods

        protected override void RegisterCustomEvents()
        {
            CustomEventsUtility.RegisterCustomEvents(this, CustomEvents);
        }

        /// <summary>
        /// Forwards custom attributes to both buttons; before InitializeInnerControl they are null
        /// and the attribute is dropped.
        /// </summary>
        public override void InnerAddCustomAttributes(string a_key, string a_value)
        {
            m_btChange?.Attributes.Add(a_key, a_value);
            m_btDelete?.Attributes.Add(a_key, a_value);
        }

        /// <summary>
        /// The change button joins the tab order once created; the delete button joins only when it
        /// is allowed and a value is selected, the same cases in which Render leaves it visible.
        /// </summary>
        public override List<string> GetTabOrderSortedControlIds()
        {
            var result = new List<string>();

            if (m_btChange != null)
            {
                result.Add(m_btChange.ClientID);
            }

            if (m_btDelete != null && DeleteVisible && FieldCurrentValue != null )
            {
                result.Add(m_btDelete.ClientID);
            }

            return result;
        }

        /// <summary>
        /// True when the bound field is text-typed; such fields save the hidden field text instead
        /// of a numeric id. A missing bound field or type gives false.
        /// </summary>
        private bool FieldTypIsString()
        {
            return Definition.BoundField?.Type is IFieldTypeText;
        }

        /// <summary>
        /// Zapis wartości bieżącego pola.
        /// </summary>
        protected internal override void Save()
        {
            // Text-typed fields skip id parsing and use the base save.
            if (FieldTypIsString())
            {
                base.Save();
                return;
            }

            // Only a positive id or -1 reaches the save; -1 is what the delete confirmation passes
            // to HandleRelationChange, and FieldCurrentValue turns it into null, clearing the
            // relation. Example: '42' saves 42, '-1' saves null, while '', '0' or 'abc' return
            // without saving or error.
            int typedValue;
            if ((int.TryParse(m_hfSelectedElement.Value, out typedValue)) 
                && ((typedValue > 0) || (typedValue == -1)))
            {
                if (HasRights)
                {
                    // With a bound record, the relation id column path is written; otherwise the
                    // control's own DataSource path.
                    VPathWrapper fieldPath = (Definition.BoundRecord != null) ? Definition.FieldRelationIdName : DataSource;
                    Save(fieldPath, FieldCurrentValue, ParentContainer);

                    // For element proxies the tree changes are applied to the data access, then
                    // the child for BoundRecord (merged element) or InitialBoundRecord (otherwise)
                    // is reset for lazy re-read.
                    DataElementProxy daProxy = DataAccess as DataElementProxy;
                    if (daProxy != null)
                    {
                        daProxy.ApplyTreeChanges2Da();
                        daProxy.ElementDR.ResetChildForLazyReRead(
                            daProxy.IsElementMerged ?
                            Definition.BoundRecord :
                            Definition.InitialBoundRecord
                        );
                    }
                    
                }
                else
                {
                    // A valid id from a user without rights raises an exception instead of being
                    // ignored.
                    throw new FormControlException(Resources.Lang.FormsWeb.NastapilaProbaZapisuPolaRelacyjnegoPrzezNieuprawnionegoUzytkownika, this);
                }
            }
        }                        

        public override string ValidClientId
        {
            get
            {
                return ClientID;
            }
        }

        /// <summary>
        /// Text fields return the raw hidden text; numeric fields return null for unparsable, zero
        /// or negative text, so '-1' reads as no selection. Example: '15' gives 15, '-1' gives
        /// null.
        /// </summary>
        protected internal override object FieldCurrentValue
        {
            get
            {
                if (FieldTypIsString())
                {
                    return m_hfSelectedElement.Value;
                }

                int typedValue;
                if (!int.TryParse(m_hfSelectedElement.Value, out typedValue))
                {
                    return null;
                }

                if (typedValue <= 0)
                {
                    return null;
                }

                return typedValue;
            }
        }
        #endregion

        #region Functions

        protected override void OnInit(EventArgs a_e)
        {
            base.OnInit(a_e);
            Form.ConnectFieldRelationData(this);
        }

        /// <summary>
        /// Prezentacja wartości konkretnego pola bazodanowego.
        /// </summary>
        protected override void DisplayValue(object a_oValue)
        {
            // Data elements are shown by their Id and other values by their text form; e.g. an
            // element with Id 7 writes '7' to the hidden field.
            if (a_oValue != null)
            {
                IDataElement el = a_oValue as IDataElement;
                m_hfSelectedElement.Value = ((el != null) ? (object)el.Id : a_oValue).ToString();
            }
            else
            {
                // With no value the delete button is hidden by CSS only, keeping it in the markup
                // for the popup callback to reveal; the hidden field is left as it was.
                m_btDelete.CssClass += " " + InvisibleClass;
            }
        }

        protected override void SetControlsReadOnly()
        {
            // Disables both buttons and drops their client click scripts, so neither the confirm
            // dialog nor the popup opens from them.
            m_btDelete.Enabled = false;
            m_btChange.Enabled = false;

            m_btDelete.Attributes.Remove("onclick");
            m_btChange.Attributes.Remove("onclick");
        }

        protected override void FillControlCollection()
        {
            base.FillControlCollection();
            // The root CSS class is set after the base has filled the child controls.
            CssClass = "a-relation-control";
        }

        protected override void InitializeInnerControl()
        {
            // Each button gets its own action data instance, both carrying the same Right value.
            ChangeRelationElementActionData changeRelationActionData = new ChangeRelationElementActionData()
            {
                Right = Right
            };

            ActionDataButtonDefinition changeButtonData = new ActionDataButtonDefinition()
            {
                Name = ChangeButtonCaption,
                CssClass = ChangeButtonStyle,
                OnClick = new ActionDynamicHandler
                {
                    ActionData = changeRelationActionData
                },
                IconId = ChangeButtonImageId,
                ToolTip = ChangeButtonTooltip
            };

            ActionDataButtonDefinition deleteButtonData = new ActionDataButtonDefinition()
            {
                Name = DeleteButtonCaption,
                CssClass = DeleteButtonStyle,
                OnClick = new ActionDynamicHandler
                {
                    ActionData = new ChangeRelationElementActionData()
                    {
                        Right = Right,
                        Save = CauseSave
                    }
                },
                IconId = DeleteButtonImageId,
                ToolTip = DeleteButtonTooltip
            };

            // The change action gets the Save flag here. The delete button's action data takes it
            // from CauseSave when created.
            if (CauseSave)
            {
                changeRelationActionData.Save = true;
            } 

            // Both buttons use the default display mode and have this control as owner.
            m_btChange = new ActionDataButton(changeButtonData, default(DisplayMode), null, this);
            m_btDelete = new ActionDataButton(deleteButtonData, default(DisplayMode), null, this);

            // The hidden field is added before the buttons, so it precedes them in the control
            // tree.
            Controls.Add(m_hfSelectedElement);

            m_btChange.Click += ChangeButtonClick;
            this.Controls.Add(m_btChange);
            this.Controls.Add(m_btDelete);

            //set confirmation script for delete button
            m_btDelete.Attributes.Add("onClick", ConfirmationScript());
            // The confirm script ends with 'return false', so a plain click does not submit; the
            // postback comes from the dialog's Yes branch.
            m_btDelete.Click += DeleteButtonClick;

            // Without rights, neither button is rendered.
            m_btDelete.Visible = m_btChange.Visible = HasRights;
        }

        protected override void OnPreRender(EventArgs a_e)
        {
            // A new key on each render; storing it in ViewState lets the next postback find the
            // key this render's popup was given. It is stored before OpenListScript runs, so that
            // method reads the new key.
            m_relationElementKey = Guid.NewGuid();
            ViewState.Add(REL_GUID, m_relationElementKey);

            // Sets the popup script as the change button's onclick; this must come before
            // AttachJavaScriptEvent so that any 'Before' script is prepended to it.
            m_btChange?.Attributes.Add("onClick", OpenListScript());

            AttachJavaScriptEvent(m_btChange, OnElementChangedHandler);
            AttachJavaScriptEvent(m_btDelete, OnElementDeletedHandler);

            //Zaprezentowanie info.
            if (!Description.IsNullOrEmptyOrDefault())
            {
                ToolTip = Description.GetValue(this);
            }

            base.OnPreRender(a_e);
        }

        protected override void Render(HtmlTextWriter a_writer)
        {
            if (m_btDelete != null)
            {
                // Allowed but empty: the button stays in the markup with the invisible class
                // first, so the popup callback can remove it. Not allowed: it is not rendered at
                // all.
                if (DeleteVisible)
                {
                    if (FieldCurrentValue == null)
                    {
                        m_btDelete.CssClass = InvisibleClass + " " + m_btDelete.CssClass;
                    }
                }
                else
                {
                    m_btDelete.Visible = false;
                }
            }

            // With no selection and a real SelectButtonCaption (neither null nor an EmptyValue),
            // that caption replaces the change button's text.
            if (m_btChange != null
                && FieldCurrentValue == null
                && Definition.SelectButtonCaption != null
                && !(Definition.SelectButtonCaption is EmptyValue<string>))
            {
                m_btChange.Text = Definition.SelectButtonCaption.GetValue(this);
            }

            base.Render(a_writer);
        }

        protected internal override bool ValidateControl(ControlValidationCtx a_controlValidationCtx)
        {
            // Validation receives the check 'no element selected'; for numeric fields a hidden
            // value of '-1' or '0' also counts as none.
            return this.TryValidateControl(a_controlValidationCtx, () => FieldCurrentValue == null);
        }
        #endregion

        #region JsAndEventsLogic
        #region Event Handling
        /// <summary>
        /// Deleting listeners can cancel. Otherwise Save persists whatever the hidden field holds,
        /// normally '-1' from the confirm script, then the configured form handler runs and Deleted
        /// is raised, in that order.
        /// </summary>
        private void DeleteButtonClick(object a_sender, EventArgs a_e)
        {
            if (!OnRelationElementDeleting().Continue)
            {
                return;
            }

            Save();

            if (OnElementDeletedHandler != null)
            {
                Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs { CallingControl = this, Handler = OnElementDeletedHandler });
            }

            OnRelationElementDeleted();
        }

        /// <summary>
        /// The change button's server click applies the selection left in Session or in the hidden
        /// field.
        /// </summary>
        private void ChangeButtonClick(object a_sender, EventArgs a_e)
        {
            AscribeElement();
        }

        /// <summary>
        /// Tutaj jest wykonywana odpowiednia logika uzależniona od tego co wybrał użytokwnik w oknie popup'a.
        /// </summary>
        private void AscribeElement()
        {
            // This key was written to ViewState by the previous render and given to the popup as
            // RelationElementKey. A Session entry under it that is a string array overrides the
            // hidden field with its first item; a non-null entry of any other type ends the
            // method.
            string guid = ViewState[REL_GUID].ToString();
            int newValue;

            if (Page.Session[guid] != null)
            {
                var selectedValues = Page.Session[guid] as string[];
                if (selectedValues == null)
                {
                    return;
                }

                m_hfSelectedElement.Value = selectedValues[0];
            }

            // Empty or non-numeric text stops here. Example: '-1' parses and continues, so Save
            // clears the relation; '0' also continues, but Save writes nothing.
            if (m_hfSelectedElement.Value == string.Empty)   
            {
                return;
            }

            if (!int.TryParse(m_hfSelectedElement.Value, out newValue))
            {
                return;
            }

            if (!OnRelationElementChanging(newValue).Continue)
            {
                return;
            }

            Save();
            // The form handler runs only when one is configured and not empty, and after Save, so
            // it sees the stored value.
            if (OnElementChangedHandler != null && !OnElementChangedHandler.IsNullOrEmpty())
            {
                Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs { CallingControl = this, Handler = OnElementChangedHandler });
            }

            OnRelationElementChanged(newValue);
        }

        /// <summary>
        /// Changes a button only for an action handler whose data is client-side with Before mode:
        /// its script is put in front of the current onclick. Example: script 'a()' and onclick
        /// 'b()' give 'a();b()'.
        /// </summary>
        private static void AttachJavaScriptEvent(WebControl a_actionDataButton, DynamicHandler a_handler)
        {
            var actionHandler = a_handler as ActionDynamicHandler;
            if (actionHandler == null) {
                return;
            }

            var clientActionData = actionHandler.ActionData as IExtendedClientButtonActionData;
            if (clientActionData != null && clientActionData.ExecutionMode == JavaScriptExecutionMode.Before) {
                a_actionDataButton.Attributes["onclick"] = clientActionData.JavaScript + ";"  + a_actionDataButton.Attributes["onclick"];
            }
        }

        #endregion

        /// <summary>
        /// SingleOrDefault returns null when no assignment matches and throws when more than one
        /// targets the same control.
        /// </summary>
        private ActionDynamicHandler GetActionDynamicHandlerForControl(WebControl a_control)
        {
            var assignment = HandlerAssignments.SingleOrDefault(a_assignment => a_assignment.Control == a_control);
            return assignment?.ActionHandler;
        }

        /// <summary>
        /// Placeholders: {0} to {3} are dialog texts, {4} and {5} the hidden field and control ids
        /// for HandleRelationChange, {6} the delete button's UniqueID as postback target, {7} its
        /// ClientID, {8} the RelationControlRemoveValue code, {9} the invisible class. Doubled
        /// braces produce literal JavaScript braces. Yes passes '-1', hides the button and posts
        /// back; No only closes the dialog.
        /// </summary>
        private string ConfirmationScript()
        {
            return String.Format(
                "QUAVAZO.Utility.GetTopWindow().Web.Dialog.Confirm('{0}', " +
                "'{1}', " +
                "{{ '{2}': function() {{ QUAVAZO.Utility.GetTopWindow().Web.Dialog.Hide(); }}, " +
                "'{3}': function() {{ QUAVAZO.Utility.GetTopWindow().Web.Dialog.Hide(); HandleRelationChange('{4}', '{5}', '-1'); $('#{7}').addClass('{9}'); __doPostBack('{6}',{8}); }} " +
                "}}); " +
                "return false;",
                Localization.AreYouSureYouWantToRemoveTheElement,
                Localization.Confirmation,
                Localization.No,
                Localization.Yes,
                m_hfSelectedElement.ClientID,
                ClientID,
                m_btDelete.UniqueID,
                m_btDelete.ClientID,
                (int) ClientSideEvents.RelationControlRemoveValue,
                WebRelationControl.InvisibleClass);
        }

        private string OpenListScript()
        {
            // Without a current element there is no default parent id, so no popup script is
            // produced.
            if (DataAccess.Element == null)
            {
                return string.Empty;
            }
            object guid = ViewState[REL_GUID];
            // With no Session entry under the key, the popup script is built; otherwise the stored
            // selection is applied at once and no script is returned.
            if ((guid != null ? Page.Session[guid.ToString()] : null) == null)
            {
                var actionDynamicHandler = GetActionDynamicHandlerForControl(m_btChange);
                // Refresh target is the whole form when the change button has no action handler,
                // otherwise the mapping of its ReloadKind; a container name is passed only for
                // DynamicContainer.
                var objectsToRefresh = actionDynamicHandler == null
                        ? ObjectsToRefresh.Form
                        : PopupHelper.ReloadKindMappings(actionDynamicHandler.ReloadKind);

                var containerToRefresh = objectsToRefresh == ObjectsToRefresh.DynamicContainer ? actionDynamicHandler?.NameOfContainerToRefresh : null;

                // The popup itself refreshes nothing; the callback below runs the refresh after
                // handling the pick.
                var popupArgs = new RelationBoxPopupArgs
                {
                    WindowHeight = "600",
                    WindowWidth = "800",
                    ObjectToRefresh = ObjectsToRefresh.None,
                    PopupType = PopupType,
                    Title = PopupTitle
                };
                var windowVariable = ReloadsHelper.GetCorrectWindowScript(popupArgs);
                // The callback passes the hidden field id, the control id and the
                // '#selectedItems#' token to HandleRelationChange in the target window, re-enables
                // and reveals the delete button, then runs the refresh function.
                string callback =
                    $"var w={windowVariable};w.HandleRelationChange('{m_hfSelectedElement.ClientID}','{ClientID}','#selectedItems#');" +
                    // remove 'disabled' attribute in case it's set on the delete button
                    $"{windowVariable}.$('#{m_btDelete.ClientID}').removeAttr('disabled').removeClass('{InvisibleClass}');;" +
                    $"{PopupHelper.GetRefreshFunction(objectsToRefresh, m_btChange.ClientID, containerToRefresh)};";

                IRecordSpec boundRecord = Definition.BoundRecord;

                // ParentId falls back to the current element's id when the dynamic value gives
                // nothing; Parameters are calculated only when configured; only one item can be
                // selected.
                var relNavData = new ChangeRelationNavigationData
                {
                    ListId = ListId,
                    ParentId = ParentId.GetValueOrDefault(this, DataAccess.Element.Id),
                    Parameters = Parameters == null? null : new InputParameters(Parameters.CalculateParams(this, true)),
                    RelationElementKey = m_relationElementKey,
                    RelationElementStructure = DmHelper.GetVersionId(boundRecord),
                    AllowMultipleSelection = false,
                    Callback = new Callback(callback),
                    ShowActionPanel = ShowListActionPanel
                };

                // Returns the JavaScript method name that OnPreRender places in the change
                // button's onclick.
                return ObjectBuilder.GetInstance<IPopupBuilder<ChangeRelationNavigationData>>()
                    .RegisterJsMethodAndReturnName(relNavData, popupArgs, m_btChange, this);
            }

            AscribeElement();
            return string.Empty;
        }

        #region RaisedEvents

        /// <summary>
        /// Returns the args so the caller can read Continue after listeners ran; they carry
        /// UserAnnouncement and the new id.
        /// </summary>
        private FieldRelationDataEventArgs OnRelationElementChanging(int a_nNewValue)
        {
            var obj = new FieldRelationDataEventArgs(UserAnnouncement, DataAccess.Element, DataSource.DataSource, a_nNewValue) { CallingControl = this };
            RelationElementChanging?.Invoke(this, obj);

            return obj;
        }

        private void OnRelationElementChanged(int a_nNewValue)
        {
            RelationElementChanged?.Invoke(this, new FieldRelationDataEventArgs(UserAnnouncement, DataAccess.Element, DataSource.DataSource, a_nNewValue) { CallingControl = this });
        }

        /// <summary>
        /// Carries ElementDeletedMessage and no new id; callers check Continue on the result.
        /// </summary>
        private FieldRelationDataEventArgs OnRelationElementDeleting()
        {
            var obj = new FieldRelationDataEventArgs(ElementDeletedMessage, DataAccess.Element, DataSource.DataSource) { CallingControl = this };
            RelationElementDeleting?.Invoke(this, obj);

            return obj;
        }

        private void OnRelationElementDeleted()
        {
            RelationElementDeleted?.Invoke(this, new FieldRelationDataEventArgs(ElementDeletedMessage, DataAccess.Element, DataSource?.DataSource) { CallingControl = this });
        }

        #endregion
        
        /// <summary>
        /// RelationControlChanged applies the selection through AscribeElement, which includes
        /// Save. RelationControlRemoveValue only raises Deleting and, if not cancelled, Deleted;
        /// Save is not called on that path. Other codes are ignored.
        /// </summary>
        protected override void RaisePostBackEvent(ClientSideEvents a_event)
        {
            switch (a_event)
            {
                case ClientSideEvents.RelationControlChanged:
                    AscribeElement();
                    break;

                case ClientSideEvents.RelationControlRemoveValue:
                    if (OnRelationElementDeleting().Continue)
                    {
                        OnRelationElementDeleted();
                    }
                    break;
            }
        }

        /// <summary>
        /// Adds this control's settings to the tree record as getters, so each value is computed
        /// only when FillCtlTree invokes it; dynamic values resolve against this control, and unset
        /// ones give null.
        /// </summary>
        protected override DataRecord GetCtlTreeRecord (
            HashSet<string> a_referencedPaths)
        {
            var result = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(
                result, a_referencedPaths,
                new Dictionary <string, Func <object>>()
                {
                    { "CauseSave", () => CauseSave },
                    { "DeleteVisible", () => DeleteVisible },
                    { "ElementDeletedMessage", () => ElementDeletedMessage?.GetValue (this) },
                    { "UserAnnouncement", () => UserAnnouncement?.GetValue (this) },
                    { "ListId", () => ListId?.Id },
                    { "TabOrder", () => TabOrder },
                    { "ChangeButtonCaption", () => ChangeButtonCaption?.GetValue (this) },
                    { "SelectButtonCaption", () => Definition.SelectButtonCaption?.GetValue (this) },
                    { "DeleteButtonCaption", () => DeleteButtonCaption?.GetValue (this) },
                    { "ChangeButtonStyle", () => ChangeButtonStyle?.GetValue (this) },
                    { "DeleteButtonStyle", () => DeleteButtonStyle?.GetValue (this) },
                    { "ShowListActionPanel", () => ShowListActionPanel },
                    { "PopupType", () => PopupType.ToString() },
                    { "Right", () => Right?.GetValue(this)?.Id },
                    { "PopupTitle", () => PopupTitle?.GetValue (this) },
                    { "ParentId", () => ParentId?.GetValue (this) },
                }
            );

            return result;
        }
        #endregion

        /// <summary>
        /// Empty subclass that gives the relation buttons their own action data type; the Right and
        /// Save set above come from FormActionData. PartNotDiscoverable keeps MEF catalogs from
        /// picking it up as a part.
        /// </summary>
        [Serializable]
        [PartNotDiscoverable]
        internal class ChangeRelationElementActionData : FormActionData
        {
            public ChangeRelationElementActionData()
            {
            }
        }
    }
}
