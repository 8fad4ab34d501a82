/*
 * Shows a dictionary element held in the form's data source as the selected entry of a dictionary
 * combo box inner control, and reports the chosen element back as a Guid. The constructor copies
 * every setting from the definition. InitializeInnerDictionaryControl then pushes those settings
 * to the inner control and works out which dictionary structure and collection it lists.
 * DisplayValue and, outside drop-down-list mode, OnPreRender select the element to show.
 * OnPreRender also saves the selected view in session state, and the inner control's list-filling
 * handler reads it back. Change events post back through OnElementChangedHandler.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor;
using RentaRel.BusinessPlatform.Forms.Web.Utility.CrossLayerRefTreeParser;
using RentaRel.Framework.Dictionaries.Enums;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.DataSource;
using RentaRel.BusinessPlatform.Forms.DynamicValues;
using RentaRel.BusinessPlatform.DataModule.Model.Schema;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Guts;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Log;
using RentaRel.Framework.UserMessages;
using VTS2.Base.Data;
using VTS2.Profiles.VBP.Data;
using FormsLang = RentaRel.BusinessPlatform.Forms.Web.Resources.Lang.FormsWeb;
using RentaRel.BusinessPlatform.DictionaryProvider;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	[ControlDefinition(typeof(DictionaryComboBoxDefinition))]
   public class WebDictionaryControl : DictionaryControl<DictionaryComboBoxControl>,
      IStyleProvider
	{
      /// <summary>
      /// Prefix of the session key; SelectedViewKey appends ClientID so each control instance on a
      /// page keeps its own saved view.
      /// </summary>
      private const string SELECTED_VIEW_KEY = "SELECTED_VIEW_KEY";

      private string SelectedViewKey
      {
         get
         {
            return SELECTED_VIEW_KEY + ClientID;
         }
      }

      public DynamicHandler OnElementChangedHandler
      {
         get;
         set;
      }

      public int TabOrder { get; set; }
      public bool CollapsedCategories { get; set; }
      public DictionaryComboBoxDisplayMode DictComboBoxDisplayMode { get; set; }
      public DictionaryCollectionDisplayMode DictCollectionDisplayMode { get; set; }
      public DictionaryControlObjectType DictComboBoxDisplayedObjectType { get; set; }
      public DictionaryControlObjectType DictComboBoxSelectableObjectType { get; set; }

      public Boolean SearchEnabled { get; set; }

      public Boolean AutoWidth { get; set; }

      /// <summary>
      /// Builds a new one-element array on each read, pairing the change handler with this control;
      /// the handler may be null.
      /// </summary>
      public override HandlerControlAssignment[] HandlerControlAssignments
      {
         get
         {
            return new[]
				{
					new HandlerControlAssignment(OnElementChangedHandler, this, null)
            };
         }
      }

      public SortType SortType { get; set; }

      public DynamicValue<string> InvalidItemMessage { get; set; }

      public int MaxHeight { get; set; }

      public bool SelectableCategory { get; set; }

      public new DictionaryComboBoxDefinition Definition
      {
         get { return (DictionaryComboBoxDefinition)base.Definition; }
      }

      /// <summary>
      /// Copies the definition's settings into this instance's properties. Custom events are
      /// appended only when the definition has a list, so a null list leaves the inherited
      /// collection as it is.
      /// </summary>
      public WebDictionaryControl(DictionaryComboBoxDefinition a_boFieldDictionaryComboBox)
         : base(a_boFieldDictionaryComboBox)
      {
         CollapsedCategories = a_boFieldDictionaryComboBox.CollapsedCategories;

         if (a_boFieldDictionaryComboBox.CustomEvents != null)
         {
            this.CustomEvents.AddRange(a_boFieldDictionaryComboBox.CustomEvents);
         }

         TabOrder = a_boFieldDictionaryComboBox.TabOrder;
         DictComboBoxDisplayMode = a_boFieldDictionaryComboBox.DictComboBoxDisplayMode;
         DictCollectionDisplayMode = a_boFieldDictionaryComboBox.DictCollectionDisplayMode;
         DictComboBoxDisplayedObjectType = a_boFieldDictionaryComboBox.DictComboBoxDisplayedObjectType;
         DictComboBoxSelectableObjectType = a_boFieldDictionaryComboBox.DictComboBoxSelectableObjectType;
         OnElementChangedHandler = a_boFieldDictionaryComboBox.OnElementChangedHandler;
         SearchEnabled = a_boFieldDictionaryComboBox.SearchEnabled;
         AutoWidth = a_boFieldDictionaryComboBox.AutoWidth;
         SortType = a_boFieldDictionaryComboBox.SortType;
         InvalidItemMessage = a_boFieldDictionaryComboBox.InvalidItemMessage;
         MaxHeight = a_boFieldDictionaryComboBox.MaxHeight;
         SelectableCategory = a_boFieldDictionaryComboBox.SelectableCategory;
      }

      /// <summary>
      /// Makes the inner control visible again on each load whenever it exists.
      /// </summary>
      protected override void OnLoad(EventArgs a_e)
      {
         base.OnLoad(a_e);
         if (m_wcInnerControl != null)
         {
            m_wcInnerControl.Visible = true;
         }
      }

      /// <summary>
      /// Only runs outside DROPDOWNLIST mode. It re-reads the bound element and sets it as the
      /// inner selection. It also writes the selected view to session, where the OnListFilling
      /// handler in InitializeInnerDictionaryControl looks for it. Any failure is rethrown as an
      /// Exception with a localized message, and the original becomes its inner exception.
      /// </summary>
      protected override void OnPreRender(EventArgs a_e)
      {
         base.OnPreRender(a_e);

         if (DictComboBoxDisplayMode != DictionaryComboBoxDisplayMode.DROPDOWNLIST)
         {
            try
            {
               IDataElement dataElement = this.DataAccess.GetDescendant<IDataElement>(this, DataSource, ParentContainer);
               string dictionaryElementId = string.Empty;
               // A null data element or one without a dictionary id leaves the id string empty, so
               // the selection at the end is skipped.
               Guid? dictionaryElementGuid = dataElement?.GetDictionaryId();

               if (dictionaryElementGuid.HasValue)
               {
                  dictionaryElementId = dictionaryElementGuid.ToString();
               }

               var selectedView = SelectedView.GetValue(this);
               // A non-empty view is both applied and stored; an empty view clears the session
               // entry so a view from an earlier request is not reused.
               if (selectedView != Guid.Empty)
               {
                  InnerCtl.SelectedView = selectedView;
                  this.Page.Session[SelectedViewKey] = selectedView;
               }
               else
               {
                  this.Page.Session[SelectedViewKey] = null;
               }

               if (!string.IsNullOrEmpty(dictionaryElementId))
               {
                  // Guid? to string and back: the string is built only when the Guid had a value,
                  // so this parse is given a well-formed Guid.
                  InnerCtl.InnerControl.SelectedValue = new Guid(dictionaryElementId);
               }
            }
            catch (Exception e)
            {
               throw new Exception(FormsLang.KontrolkaDictionaryComboBoxBladPodczasPrzypisaniaKontrolceWartosci, e);
            }
         }
      }

      protected override void RaisePostBackEvent(ClientSideEvents a_event)
      {
         RaiseEvent(OnElementChangedHandler, a_event);
      }

      protected override void SetControlVisibility()
      {
         // Visibility rules are applied to this control and to the innermost control together,
         // following ControlHidingMode.
         FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl.InnerControl);
      }

      public override string ValidClientId
      {
         get
         {
            return InnerCtl.InnerControl.ValidClientId;
         }
      }

      protected override void RegisterCustomEvents()
      {
         InnerCtl.InnerControl.RegisterCustomEvents(this.CustomEvents);
      }

      protected override void Accept(IControlVisitor a_visitor)
      {
         a_visitor.Visit(this);
      }

      /// <summary>
      /// An empty selection (Guid.Empty) is reported as null, so callers see no value rather than
      /// an all-zero Guid.
      /// </summary>
      protected internal override object FieldCurrentValue
      {
         get
         {
            var value = InnerCtl.InnerControl.SelectedValue;
            return value == Guid.Empty ? null : (object)value;
         }
      }

      /// <summary>
      /// Runs the base setup first, then stretches the inner control to 100% width and passes
      /// AutoWidth on. View state is turned off only in DROPDOWNLIST mode. Failures are wrapped
      /// with a localized initialization message.
      /// </summary>
      protected override void FillControlCollection()
      {
         base.FillControlCollection();
            
         try
         {
            InnerCtl.Width = new Unit(100, UnitType.Percentage);
            
            if (DictComboBoxDisplayMode == DictionaryComboBoxDisplayMode.DROPDOWNLIST)
            {
               InnerCtl.EnableViewState = false;
            }
            CssClass = "CSS_DDNP";


            InnerCtl.InnerControl.AutoWidth = AutoWidth;
         }
         catch (Exception exception)
         {
            throw new Exception(FormsLang.KontrolkaDictionaryComboBoxBladPodczasInicjalizacjiDanychKontrolki, exception);
         }
      }

      /// <summary>
      /// Applies the additional text and the lack-of-data flag once dynamic values can be
      /// evaluated. The text is HTML-encoded before it is handed to the inner control, and a
      /// missing text becomes an empty string.
      /// </summary>
      public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
      {
         base.Page_PreRenderComplete(a_sender, a_e);

         InnerCtl.AdditionalLackText = this.Page.Server.HtmlEncode(DynamicValue.GetValueOrDefault<string>(AdditionalText, this, string.Empty));
         InnerCtl.AdditionalLackData = DynamicValue.GetValueOrDefault<bool>(AdditionalLackData, this, false);

         // The onChange postback is registered only when a non-empty handler is configured, so
         // controls without a handler do not post back on change.
         if (OnElementChangedHandler != null && !OnElementChangedHandler.IsNullOrEmpty())
         {
            InnerCtl.InnerControl.AddDoPostBackEvent(ClientSideEvents.onChange, OnElementChangedHandler as ActionDynamicHandler);
         }
      }

      /// <summary>
      /// SortType is set before the rest of the inner setup.
      /// </summary>
      protected override void InitializeInnerControl()
      {
         InnerCtl.SortType = SortType;
         InitializeInnerDictionaryControl();
      }

      public override void InnerAddCustomAttributes(string a_key, string a_value)
      {
         m_wcInnerControl.Attributes.Add(a_key, a_value);
      }

      /// <summary>
      /// Works out the element id from the value's shape. With the old data structures it reads the
      /// IDataElement's dictionary id; with the new ones it reads the record's "Id" field. A null
      /// value, a value of another type or an unparsable id leaves dictionaryElementGuid as
      /// Guid.Empty, and that clears the inner selection.
      /// </summary>
      protected override void DisplayValue(object a_oValue)
      {
         Guid dictionaryElementGuid;

         var dictionaryElementId = (!Form.UseNewDataStructures
            ? (a_oValue as IDataElement)?.GetDictionaryId()
            : (a_oValue as DataRecord)?["Id"])?.ToString();

         if (dictionaryElementId == null)
         {
            dictionaryElementId = string.Empty;
         }

         Guid.TryParse(dictionaryElementId, out dictionaryElementGuid);
         InnerCtl.InnerControl.SelectedValue = dictionaryElementGuid;
         // With nothing selected, checks whether the record still names a dictionary item.
         // Example: DataSourceIdField resolves to a non-empty Guid while DataSource does not
         // resolve to a Guid. Then the stored item is missing from the collection, so an error is
         // shown to the user and a warning is logged, both naming this control and that id.
         if (dictionaryElementGuid == Guid.Empty)
         {
            Guid? selectedViewDictionaryDefinitionItemId = this.DataAccess.GetDescendant<object>(this, Definition.DataSourceIdField, ParentContainer) as Guid?;
            Guid? selectedViewDictionaryForCurrentRecordFlag = this.DataAccess.GetDescendant<object>(this, DataSource, ParentContainer) as Guid?;

            if (selectedViewDictionaryDefinitionItemId.HasValue)
            {
               if (selectedViewDictionaryDefinitionItemId != Guid.Empty && !selectedViewDictionaryForCurrentRecordFlag.HasValue)
               {
                  var sMessage = string.Format(FormsLang.KontrolkaSlownikowa0WczytanyElementOIdentyfikatorze1NieIstniejeWkolekcjiSlownikowej, Name, selectedViewDictionaryDefinitionItemId.Value);
                  UserMessage.ShowError(sMessage, FormsLang.Blad);
                  Logger.LogWarning(sMessage);
               }
            }
         }
      }

      protected override void SetControlsReadOnly()
      {
         this.InnerCtl.Enabled = false;
      }

      public void SetStyle(string a_style)
      {
         InnerCtl.InnerControl.AddClass(a_style);
      }

      /// <summary>
      /// READONLY and INCORRECT each add one class, and READONLY_ICONRRECT adds both. Any other
      /// state adds nothing.
      /// </summary>
      public void SetStateDependentStyle(ControlState a_state)
      {
         switch (a_state)
         {
            case ControlState.READONLY:
               InnerCtl.InnerControl.AddClass("k-state-disabled");
               break;
            case ControlState.INCORRECT:
               InnerCtl.InnerControl.AddClass("k-invalid");
               break;
            case ControlState.READONLY_ICONRRECT:
               InnerCtl.InnerControl.AddClass("k-invalid", "k-state-disabled");
               break;
         }
      }

      /// <summary>
      /// Tab ordering uses the inner control's client id, the same id ValidClientId exposes.
      /// </summary>
      public override List<string> GetTabOrderSortedControlIds()
      {
         return new List<string> { InnerCtl.InnerControl.ValidClientId };
      }

      protected override List<KeyValuePair<string, Guid>> GetDictionaryElements(Guid a_gVersion,
         string a_strDataSource,
         DictionaryDisplayType a_enDicDisplayType,
         String a_strDisplayAttributes)
      {
         return null;
      }

      /// <summary>
      /// Pushes display settings, modes, search, height and selectability to the inner control. It
      /// also hooks the list-filling handler and resolves the dictionary structure and collection
      /// the list is built from.
      /// </summary>
      private void InitializeInnerDictionaryControl()
      {
         InnerCtl.DisplayAttributes = DisplayAttributes;
         InnerCtl.CollapsedCollections = CollapsedCategories;
         InnerCtl.InvalidItemMessage = DynamicValue.GetValueOrDefault(InvalidItemMessage, this, string.Empty);

         // Maps the display type onto the inner control's display parameter; a value not listed
         // here leaves the parameter unchanged.
         switch (DicDisplayType)
         {
            case DictionaryDisplayType.VALUE_ID_PATHID_STRUCTURE:
               InnerCtl.DicObjectDisplayParam = DictionaryObjectDisplayParam.ID_ORM_PATHID_STRUCTURE;
               break;
            case DictionaryDisplayType.VALUE_ID_PATH:
               InnerCtl.DicObjectDisplayParam = DictionaryObjectDisplayParam.ID_ORM_PATH;
               break;
            case DictionaryDisplayType.ONLY_VALUE:
               InnerCtl.DicObjectDisplayParam = DictionaryObjectDisplayParam.ONLY_STRUCTURE;
               break;
            case DictionaryDisplayType.VALUE_ID:
               InnerCtl.DicObjectDisplayParam = DictionaryObjectDisplayParam.ID_ORM;
               break;
         }

         // Runs when the inner control fills its list. In DROPDOWNLIST mode the view comes
         // straight from SelectedView, and Guid.Empty is used when none is set. In the other modes
         // it comes from the session entry OnPreRender wrote, and Guid.Empty is used when that
         // entry is absent.
         this.InnerCtl.OnListFilling += (a_sender, a_e) =>
         {
            if (DictComboBoxDisplayMode == DictionaryComboBoxDisplayMode.DROPDOWNLIST)
            {
               this.InnerCtl.SelectedView = SelectedView.IsNullOrEmptyOrDefault()
                  ? Guid.Empty
                  : this.SelectedView.GetValue(this);
            }
            else
            {
               if (this.Page.Session[SelectedViewKey] != null)
               {
                  this.InnerCtl.SelectedView = (Guid)this.Page.Session[SelectedViewKey];
               }
               else
               {
                  this.InnerCtl.SelectedView = Guid.Empty;
               }
            }
         };

         InnerCtl.DictComboBoxDisplayMode = DictComboBoxDisplayMode;
         InnerCtl.DictCollectionDisplayMode = DictCollectionDisplayMode;

         InnerCtl.DictComboBoxDisplayedObjectType = DictComboBoxDisplayedObjectType;
         InnerCtl.DictComboBoxSelectableObjectType = DictComboBoxSelectableObjectType;
         InnerCtl.ListEnableSearch = SearchEnabled;

         InnerCtl.InnerControl.MaxHeight = MaxHeight;
         InnerCtl.InnerControl.SelectableCategory = SelectableCategory;

         var datasource = PrepareDictionaryDataSource();

         // An empty data source string stops initialization with a localized error, because the
         // lookups below need it.
         if(string.IsNullOrEmpty(datasource))
         {
            throw new Exception(FormsLang.KontrolkaDictionaryComboBoxNieprawidloweZrodloDanych);
         }

         Guid dictionaryStructure;
         Guid dictionaryCategory;

         // Three sources in order of precedence. First, an external-view constant supplies both
         // ids directly. Next, new data structures take them from the navigation property
         // annotation on the data source target. Otherwise the form's dictionary view cache looks
         // them up by the form data source id and the prepared data source string.
         if (SelectedView is DictionaryExternalViewConstantValue extConstant)
         {
            dictionaryStructure = extConstant.DictionaryStructure.Id;
            dictionaryCategory = extConstant.DictionaryCategory;
         }
         else if (Form.UseNewDataStructures)
         {
            var nav = DataSource.Resolver.Target.GetAnnotation<AEdmxRec>().NavProperty;
            dictionaryStructure = nav.DictionaryStructureId;
            dictionaryCategory = nav.DictionaryCollectionId;
         }
         else
         {
            Form.DictionaryViewCache.GetDictStructureAndCollectionId(Form.DataSource.GetValue(this).Id, datasource,
               out dictionaryStructure, out dictionaryCategory);
         }

         InnerCtl.DictionaryStructure = dictionaryStructure;
         InnerCtl.DictionaryCollection = dictionaryCategory;
      }

      /// <summary>
      /// Adds this control's settings to the base tree record. Each value is supplied as a lambda,
      /// so it is read only if FillCtlTree invokes it. Enums are written as their names, and
      /// InvalidItemMessage is evaluated against this control, giving null when it is not set.
      /// </summary>
      protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
      {
         var res = base.GetCtlTreeRecord(a_referencedPaths);

         this.FillCtlTree(res, a_referencedPaths, new Dictionary<string, Func<object>>
         {
            {nameof(AutoWidth), () => this.AutoWidth },
            {nameof(TabOrder), () => this.TabOrder},
            {nameof(CollapsedCategories), () => this.CollapsedCategories},
            {nameof(DictComboBoxDisplayMode), () => this.DictComboBoxDisplayMode.ToString() },
            {nameof(DictCollectionDisplayMode), () => this.DictCollectionDisplayMode.ToString() },
            {nameof(DictComboBoxDisplayedObjectType), () => this.DictComboBoxDisplayedObjectType.ToString() },
            {nameof(DictComboBoxSelectableObjectType), () => this.DictComboBoxSelectableObjectType.ToString() },
            {nameof(SearchEnabled), () => this.SearchEnabled },
            {nameof(SortType), () => this.SortType.ToString() },
            {nameof(InvalidItemMessage), () => this.InvalidItemMessage?.GetValue(this) },
            {nameof(MaxHeight), () => this.MaxHeight },
            {nameof(SelectableCategory), () => this.SelectableCategory },
         });

         return res;
      }
   }
}
