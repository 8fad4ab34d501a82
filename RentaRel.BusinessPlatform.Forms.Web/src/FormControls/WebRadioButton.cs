/*
 * Radio-button list bound to a dictionary field. Its items are filled late, in
 * Page.PreRenderComplete handlers, because the selected value is set before the items exist.
 * InitializeInnerControl's handler saves the current selection and refills the items. It then
 * registers custom events and attributes, and restores the selection or falls back to the first
 * item. Items come from the form's DictionaryViewCache, either through a selected view or from the
 * flat dictionary; for a given id, FillListItems(Guid) switches to the id's category when the id
 * is an element. A server-side change routes OnElementChangedHandler to the form container, and
 * the style methods add or remove Kendo state classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using VTS2.Base.Data;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Helpers;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.DictionaryProvider;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;


namespace RentaRel.BusinessPlatform.Forms.Web.FormControls {
    [ControlDefinition(typeof (RadioButtonDefinition))]
    public class WebRadioButton : DictionaryControl<DictionaryRadioButtonList>, IRadioButton, ICustomEventHandlerControl, IValidableControl, IStyleProvider {
        #region Properties
        public DynamicHandler OnElementChangedHandler { get; set; }
        public int TabOrder { get; set; }
        public EmptyValueTreatment EmptyValueTreatment { get; set; }

        public RadioButtonDefinition Definition {
            get { return (RadioButtonDefinition)base.Definition; }
        } 
        
        #endregion

        #region c'tors
        public WebRadioButton(RadioButtonDefinition a_boFieldRadioButtonList)
            : base(a_boFieldRadioButtonList) {
            // Custom events are appended only when the definition has some; the other settings are
            // copied from the definition as they are.
            if (Definition.CustomEvents != null) {
                this.CustomEvents.AddRange(Definition.CustomEvents);
            }

            this.TabOrder = a_boFieldRadioButtonList.TabOrder;
            this.OnElementChangedHandler = a_boFieldRadioButtonList.OnElementChangedHandler;
            this.EmptyValueTreatment = a_boFieldRadioButtonList.EmptyValueTreatment;
        }

        #endregion //c'tors

        /// <summary>
        /// Cache for HandlerControlAssignments; filled on the first read and not rebuilt
        /// afterwards.
        /// </summary>
        private HandlerControlAssignment[] m_handlers;
        public override HandlerControlAssignment[] HandlerControlAssignments
        {
            get
            {
                //try to use getter here because at the time of control rendering the selected value of list is not set(because of FillListItems nature)
                //if there will be problems with performance we should replace this by fake control in the list, which will keep the ids of all radio buttons
                return this.m_handlers ?? (this.m_handlers =
                    this.InnerCtl.ItemsClientIds.Select(id =>
                        new HandlerControlAssignment(this.OnElementChangedHandler, 
                        new RadioButton{ID = id})).ToArray());
            }
        }

        /// <summary>
        /// Both are empty, so the control writes no wrapping tag of its own around the inner list.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer) { }
        public override void RenderEndTag(HtmlTextWriter writer) { }

        protected override void SetControlsReadOnly() {
            this.InnerCtl.Enabled = false;
        }

        protected override void Accept(IControlVisitor a_visitor) {
            a_visitor.Visit(this);
        }

        protected override void RegisterCustomEvents()
        {
            // Returns early when no custom events are configured or the inner control is not a
            // DictionaryRadioButtonList.
            if (this.CustomEvents == null || this.CustomEvents.Count == 0 || !(m_wcInnerControl is DictionaryRadioButtonList))
                return;

            CustomEventsUtility.RegisterCustomEvents(this.InnerCtl.Items, this.CustomEvents);
        }

        protected override bool AddCustomAttributeCondition() {
            return InnerCtl != null;
        }

        /// <summary>
        /// Attributes go on every ListItem rather than on the list, so each rendered radio carries
        /// them; with no items, nothing is added.
        /// </summary>
        public override void InnerAddCustomAttributes(string a_key, string a_value)
        {
            foreach (ListItem item in InnerCtl.Items)
                item.Attributes.Add(a_key, a_value);            
        }

        protected override void InitializeInnerControl()
        {
            // True only for a non-empty handler; this flag decides both the server-side
            // SelectedIndexChanged subscription and the AutoPostBack switch-off below.
            var doPostBack= this.OnElementChangedHandler != null && !this.OnElementChangedHandler.IsNullOrEmpty();
            this.InnerCtl.RepeatDirection = RepeatDirection.Horizontal;
            this.InnerCtl.AttachEvent = this.OnElementChangedHandler?.IsNullOrEmpty()==false;
            // Inside this handler the order matters: the selection is read before FillListItems
            // replaces the items, and it is restored only after events and attributes are
            // attached.
            this.Page.PreRenderComplete += (async,e) => {

                //set selected
                if (this.ShoudlRender) {  //no drop down on empty(dev) mode
                    //any potential selection modification should be done above this line
                    string previousSelectedValue = this.InnerCtl.SelectedValue;
                    this.FillListItems(); //prepare items - called HERE because of forms that are in many-tabs layout and were hidden at the time of rendering of EARLIER tab
                    this.RegisterCustomEvents();
                    this.AddCustomAttributes();

                    // Restores the selection captured before the refill, because the refill would
                    // otherwise lose it.
                    SetSelectedValue(previousSelectedValue);

                    //workaround for 2-way-binding problem with @ReloadKinds.SelectedElement
                    ActionDynamicHandler adh = this.OnElementChangedHandler as ActionDynamicHandler;
                    // With a reload of the selected element, every item gets the attribute wp="1".
                    if (adh != null && adh.ReloadKind == ReloadKinds.SelectedElement)
                        InnerAddCustomAttributes("wp", "1");
                    //workaround - end
                    
                    if (this.ShoudlRender && doPostBack && this.InnerCtl.Items.Count > 0)
                        this.InnerCtl.AutoPostBack = false; // to prevent duplicated render of inner script (both kendo ListControl and ListControl create postback)
                }
            };

            //attach server-side event
            if (doPostBack)
                this.InnerCtl.SelectedIndexChanged+=InnerRadio_SelectedIndexChanged;
        }

        /// <summary>
        /// Example: with items A and B, a previous value of "B" selects B; a value not found, with
        /// DoNothing, selects A; any other case sets null.
        /// </summary>
        private void SetSelectedValue(string a_previousSelectedValue) {
            var selectedPrev = this.InnerCtl.Items.FindByValue(a_previousSelectedValue);
            this.InnerCtl.SelectedValue = selectedPrev != null ? selectedPrev.Value :
                (this.InnerCtl.Items.Count > 0 && this.EmptyValueTreatment == EmptyValueTreatment.DoNothing)?this.InnerCtl.Items[0].Value : null;
        }
        
        private void InnerRadio_SelectedIndexChanged(object a_sender, EventArgs a_e) {
            // Raises the handler on the form container, with this control as both the sender and
            // the calling control.
            this.Form.FormContainer.OnFormDynamicHandler(
                this, new ActionDataEventArgs { CallingControl = this, Handler = this.OnElementChangedHandler });
        }

        #region FillListItems overloads & helper methods
        /// <summary>
        /// Adds its own PreRenderComplete handler, which fills items for the given id only when
        /// ShoudlRender is true.
        /// </summary>
        protected override void FillListItems(Guid a_guid, bool a_bNotSavedElement) {
            //we can call fill at point when we have to remember that doption with ele does not exist yet
            //that is if only we will go wiht a2 ordring for controls - "first param changed then selected value"
            //currently it does not work like that. selected is set prior to filling items and we need to restore it in the ehd.

            this.Page.PreRenderComplete+=(a_sender,a_e) => {
                if (this.ShoudlRender) { //no drop down on empty(dev) mode
                    this.FillListItems(a_guid);
                }
            };
        }

        /// <summary>
        /// A null list returns without touching InnerCtl.Values. Otherwise the old values are
        /// replaced: e.g. [("Red", g1)] with AdditionalLackData true and AdditionalText "None"
        /// gives [("None", Guid.Empty), ("Red", g1)].
        /// </summary>
        protected void FillList(Guid a_gVersion, List<KeyValuePair<string, Guid>> a_lstObjects, string a_dataSource) {
            Guid gDicStructure;
            List<KeyValuePair<string, Guid>> lstDicValues = new List<KeyValuePair<string, Guid>>();

            if (a_lstObjects == null)
                return;

            // The extra first entry has Guid.Empty as its id, and its text is HTML-encoded.
            if (DynamicValue.GetValueOrDefault(this.AdditionalLackData, this, false))
                lstDicValues.Add(new KeyValuePair<string, Guid>(this.Page.Server.HtmlEncode(DynamicValue.GetValueOrDefault(this.AdditionalText, this, string.Empty)), Guid.Empty));
            Guid gDictCollectionId;
            // The dictionary structure id is fetched here because the localization below needs it.
            this.Form.DictionaryViewCache.GetDictStructureAndCollectionId(a_gVersion, a_dataSource, out gDicStructure, out gDictCollectionId);
            a_lstObjects.ForEach((a_pair) => lstDicValues.Add(
                new KeyValuePair<string, Guid>(this.TryLocalizeValues ? DictionaryLacalizationHelper.TryLocalizeDictinonaryItem(gDicStructure, a_pair.Value, a_pair.Key) : a_pair.Key, a_pair.Value)));
            InnerCtl.Values = lstDicValues;
        }

        public override List<string> GetTabOrderSortedControlIds()
        {
            // Returns a copy, so callers cannot change the inner control's id list; before the
            // inner control exists, the list is empty.
            return new List<string>(m_wcInnerControl == null ? new List<string>() : this.InnerCtl.ItemsClientIds);
        }

        protected override void SetControlVisibility() {
            FormControlUtility.SetControlVisibility(this.ControlHidingMode, this, m_wcInnerControl);
        }
        #endregion
        #region GetDictionaryElements

        protected override List<KeyValuePair<string, Guid>> GetDictionaryElements(Guid a_gVersion, string a_strDataSource, DictionaryDisplayType a_enDicDisplayType, string a_strDisplayAttributes)
        {
            return this.Form.DictionaryViewCache
                .GetFlatDictionaryElements(a_gVersion, a_strDataSource, a_enDicDisplayType, a_strDisplayAttributes);
        }
        #endregion
        /// <summary>
        /// True only when the dynamic value is set and evaluates to a non-empty Guid; a_view
        /// receives that Guid, and Guid.Empty otherwise.
        /// </summary>
        private bool ShouldComputeFormula(DynamicValue<Guid> a_dynamicValue, out Guid a_view) {
            a_view = Guid.Empty;
            return (a_dynamicValue.IsNullOrEmptyOrDefault() == false &&
                    (a_view = a_dynamicValue.GetValue(this)) != Guid.Empty);
        }

        /// <summary>
        /// Guid.Empty falls back to the parameterless fill; any other id loads the list and then
        /// selects that id.
        /// </summary>
        private void FillListItems(Guid a_guid) {
            if (a_guid == Guid.Empty)
                this.FillListItems();
            else {
                //prepare dictionary datasource
                if (this.DataAccess?.DataStructure == null)
                    return;

                string rawSource = this.PrepareDictionaryDataSource();
                if (string.IsNullOrEmpty(rawSource))
                    return;

                Guid gVersion;
                string strDataSource;
                this.GetDicDataSource(rawSource, out gVersion, out strDataSource);

                List<KeyValuePair<string, Guid>> lstDictionary;
                Guid viewToUse;
                //if in dictionary view 			
                if (this.ShouldComputeFormula(this.SelectedView, out viewToUse))
                    lstDictionary = this.Form.DictionaryViewCache.GetDictionaryElementsFromView(
                        gVersion,
                        strDataSource,
                        viewToUse,
                        this.DicDisplayType,
                        this.DisplayAttributes);
					//if in dictionary structure 
                else {
                    //CheckIfCategory happens everytime we load the form.

                    if (!this.Form.DictionaryViewCache.CheckIfCategory(gVersion, strDataSource, a_guid)) {
                        // If the id is an element rather than a category, the list is filled for
                        // its category, which selects that category, and then the element itself
                        // is selected. Example: element e in category c runs FillListItems(c),
                        // selects c, and then SelectValue(e) overrides it.
                        Guid g2 = this.Form.DictionaryViewCache.GetCategoryIdByElId(gVersion, strDataSource, a_guid);
                        this.FillListItems(g2);
                        InnerCtl.SelectValue(a_guid);
                        return;
                    }

                    lstDictionary = this.Form.DictionaryViewCache.GetFlatDictionaryElements(
                        gVersion,
                        strDataSource,
                        this.DicDisplayType,
                        this.DisplayAttributes);
                }

                this.FillList(gVersion, lstDictionary, strDataSource);

				// In this branch a_guid is never Guid.Empty, so the id is always selected after
				// filling.
				if (a_guid != Guid.Empty)
					InnerCtl.SelectValue(a_guid); // setting the value so that Form Editor might get new dictionary value on save (fix for bug #153076)
            }
        }
		
        /// <summary>
        /// Same source preparation as FillListItems(Guid), but without a selected view it uses the
        /// overridable GetDictionaryElements and does no category check.
        /// </summary>
        protected void FillListItems() {
            if (this.DataAccess?.DataStructure == null)
                return;

            string rawSource = this.PrepareDictionaryDataSource();
            if (string.IsNullOrEmpty(rawSource))
                return;

            Guid gVersion;
            string strDataSource;
            this.GetDicDataSource(rawSource, out gVersion, out strDataSource);

            List<KeyValuePair<string, Guid>> lstDictionary;
            Guid viewToUse;
            //if in dictionary view 			
            if (this.ShouldComputeFormula(this.SelectedView, out viewToUse))
                lstDictionary = this.Form.DictionaryViewCache.GetDictionaryElementsFromView(
                    gVersion,
                    strDataSource,
                    viewToUse,
                    this.DicDisplayType,
                    this.DisplayAttributes);
            else
                lstDictionary = this.GetDictionaryElements(gVersion, strDataSource, this.DicDisplayType, this.DisplayAttributes);

            this.FillList(gVersion, lstDictionary, strDataSource);
        }

        #region IStyleProvider Implementation
        public void SetStyle(string style) {
            this.InnerCtl.CssClass = style;
        }
        #endregion
        #region helper methods

        protected override void CorrectStyles()
        {
            base.CorrectStyles();

            StylesHelper.CorrectControlStyle(this.InnerCtl, StylesHelper.DefaultClasses.ListControl, this.GetType());
        }

        /// <summary>
        /// Removes any existing state classes and then appends those for the given state. Example:
        /// "k-radio k-invalid " becomes "k-radio" and, for READONLY, "k-radio k-state-disabled";
        /// any other state leaves just the trimmed classes.
        /// </summary>
        public void SetStateDependentStyle(ControlState a_state) {
            StringBuilder sb = new StringBuilder(InnerCtl.CssClass);

            void SbTrimEnd() { //string that we got from kendo might already contain certain styles, we want to append new only if needed                
                if (sb.Length == 0)
                    return;
                // Walks back to the last non-whitespace character; an all-whitespace builder ends
                // with i = -1 and is cut to length 0.
                int i = sb.Length - 1;
                for (; i >= 0; i--)
                    if (!char.IsWhiteSpace(sb[i]))
                        break;
                if (i < sb.Length - 1)
                    sb.Length=i+1;
            }

            //remove the styles, they will be reassigned if we want them or not otherwise.
            sb.Replace("k-state-disabled", string.Empty);
            sb.Replace("k-invalid", string.Empty);
            SbTrimEnd();

            switch (a_state) {
                case ControlState.READONLY: 
                    sb.Append(" k-state-disabled"); 
                    break;
                case ControlState.INCORRECT: 
                    sb.Append(" k-invalid"); 
                    break;
                case ControlState.READONLY_ICONRRECT: 
                    sb.Append(" k-state-disabled k-invalid"); 
                    break;
            }
            this.InnerCtl.CssClass = sb.ToString();
        }

        #endregion

        /// <summary>
        /// Adds TabOrder, and EmptyValueTreatment as a string, to the base control-tree record.
        /// </summary>
        protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths) {
            DataRecord record = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(
                record,
                a_referencedPaths,
                new Dictionary<string, Func<object>> {
                    {"TabOrder", () => this.TabOrder },
                    {"EmptyValueTreatment", () =>this.EmptyValueTreatment.ToString() },
                });

            return record;
        }
    }
}
