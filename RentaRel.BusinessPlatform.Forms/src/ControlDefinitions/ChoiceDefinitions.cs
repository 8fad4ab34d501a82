using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.Framework.Dictionaries.Enums;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;
using RentaRel.archITekt.Core.Data;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
{
  /// <summary>
  /// What a dictionary field shows and keeps of the chosen item: its value only, or with its id, path and structure.
  /// </summary>
  public enum DictionaryDisplayType
  {
    ONLY_VALUE,
    VALUE_ID,
    VALUE_ID_PATH,
    VALUE_ID_PATHID_STRUCTURE
  }

  /// <summary>
  /// What a choice shows when its field has no value: the first item, or nothing chosen.
  /// </summary>
  public enum EmptyValueTreatment
  {
    DoNothing,
    LeaveEmpty
  }

  /// <summary>
  /// A field choosing an item of a dictionary (a view of a dictionary structure).
  /// </summary>
  [Serializable]
  public abstract class DictionaryControlDefinition : DataBoundControlDefinition
  {
    public VtsPathWrapper IdDataSource { get; set; }

    public DynamicValue<bool> AdditionalLackData { get; set; }

    public DynamicValue<string> AdditionalText { get; set; }

    public Guid DataSourceView { get; set; }

    public DictionaryDisplayType DicDisplayType { get; set; }

    public string DisplayAttributes { get; set; }

    public DynamicValue<Guid> SelectedView { get; set; }

    public bool TryLocalizeValues { get; set; }
  }

  [Serializable]
  public class ComboBoxDefinition : DictionaryControlDefinition
  {
    public bool CollapsedCategories { get; set; }
  }

  [Serializable]
  public class RadioButtonDefinition : DictionaryControlDefinition
  {
    public DynamicHandler OnElementChangedHandler { get; set; }

    public EmptyValueTreatment EmptyValueTreatment { get; set; }
  }

  /// <summary>
  /// A dictionary drop-down (or tree) choosing elements, categories or views of a dictionary.
  /// </summary>
  [Serializable]
  public class DictionaryComboBoxDefinition : DictionaryControlDefinition
  {
    public bool CollapsedCategories { get; set; }

    public DictionaryComboBoxDisplayMode DictComboBoxDisplayMode { get; set; }

    public DictionaryCollectionDisplayMode DictCollectionDisplayMode { get; set; }

    public DictionaryControlObjectType DictComboBoxDisplayedObjectType { get; set; }

    public DictionaryControlObjectType DictComboBoxSelectableObjectType { get; set; }

    public DynamicHandler OnElementChangedHandler { get; set; }

    public bool SearchEnabled { get; set; }

    public bool AutoWidth { get; set; }

    public SortType SortType { get; set; }

    public DynamicValue<string> InvalidItemMessage { get; set; }

    public int MaxHeight { get; set; }

    public bool SelectableCategory { get; set; }

    public VtsPathWrapper DataSourceIdField { get; set; }
  }

  /// <summary>
  /// A drop-down whose items are the rows of a stored list.
  /// </summary>
  [Serializable]
  public class CustomComboBoxDefinition : DataBoundControlDefinition
  {
    public DynamicValue<VersionId> ListId { get; set; } = new EmptyValue<VersionId>();

    public DynamicValue<string> ItemText { get; set; }

    public INode ItemValue { get; set; }

    public DynamicValue<object> ItemValueDv { get; set; }

    public DynamicHandler OnElementChangedHandler { get; set; }

    public DynamicValue<bool> AdditionalLackData { get; set; }

    public DynamicValue<string> AdditionalText { get; set; }

    public bool SearchEnabled { get; set; }

    public DynamicValue<int> ParentElementId { get; set; }

    public bool AutoWidth { get; set; }

    public bool IsAsynchronous { get; set; }

    public string DataTextField { get; set; }

    public string DataValueField { get; set; }

    public Parameters Parameters { get; set; }

    /// <summary>
    /// The list's row tree registered in the form's expression group, when its expressions read the list.
    /// </summary>
    [NonSerialized] private ExprGroupDataProviderRegistration m_listRegistration;

    public ExprGroupDataProviderRegistration ListExpressionGroupRegistration
    {
      get { return m_listRegistration; }
      set { m_listRegistration = value; }
    }
  }

  /// <summary>
  /// A drop-down choosing a related record, whose id is kept in the relation's id field.
  /// </summary>
  [Serializable]
  public class RelationDataComboBoxDefinition : DataBoundControlDefinition
  {
    public DynamicValue<string> AdditionalText { get; set; }

    public DynamicValue<bool> AdditionalLackData { get; set; }

    public string FieldToDisplay { get; set; }

    public DynamicHandler OnElementChangedHandler { get; set; }

    public VtsPathWrapper FieldRelationIdName { get; set; }

    [NonSerialized] private IRecordSpec m_boundRecord;

    /// <summary>
    /// The related record's data structure, once the form knows it.
    /// </summary>
    public IRecordSpec BoundRecord
    {
      get { return m_boundRecord; }
      set { m_boundRecord = value; }
    }
  }

  /// <summary>
  /// A related record chosen from a list in a popup, changed or removed with the control's buttons.
  /// </summary>
  [Serializable]
  public class RelationDataControlDefinition : DataBoundControlDefinition
  {
    public VtsPathWrapper FieldRelationIdName { get; set; }

    public VersionId ListId { get; set; }

    public DynamicValue<VersionId> Right { get; set; }

    public DynamicValue<int> ParentId { get; set; }

    public Parameters Parameters { get; set; }

    public MappingsCollectionList Mappings { get; set; }

    public bool CauseSave { get; set; }

    public bool DeleteVisible { get; set; }

    public bool ShowListActionPanel { get; set; }

    public PopupType PopupType { get; set; }

    public DynamicValue<string> PopupTitle { get; set; }

    public DynamicValue<string> UserAnnouncement { get; set; }

    public DynamicValue<string> ElementDeletedMessage { get; set; }

    public DynamicValue<string> SelectButtonCaption { get; set; }

    public DynamicValue<string> ChangeButtonCaption { get; set; }

    public DynamicValue<string> ChangeButtonTooltip { get; set; }

    public DynamicValue<string> ChangeButtonStyle { get; set; }

    public Guid? ChangeButtonImageId { get; set; }

    public DynamicValue<string> DeleteButtonCaption { get; set; }

    public DynamicValue<string> DeleteButtonTooltip { get; set; }

    public DynamicValue<string> DeleteButtonStyle { get; set; }

    public Guid? DeleteButtonImageId { get; set; }

    public DynamicHandler OnElementChangedHandler { get; set; }

    public DynamicHandler OnElementDeletedHandler { get; set; }

    [NonSerialized] private IRecordSpec m_boundRecord;
    [NonSerialized] private IRecordSpec m_initialBoundRecord;

    /// <summary>
    /// The related record's data structure in the form's record, once the form knows it.
    /// </summary>
    public IRecordSpec BoundRecord
    {
      get { return m_boundRecord; }
      set { m_boundRecord = value; }
    }

    /// <summary>
    /// The related record's data structure in the record as first read (before it is merged), once the form knows it.
    /// </summary>
    public IRecordSpec InitialBoundRecord
    {
      get { return m_initialBoundRecord; }
      set { m_initialBoundRecord = value; }
    }
  }
}
