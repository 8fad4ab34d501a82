using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.VersionServer;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Integrity;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
{
  /// <summary>
  /// A control holding other controls: a titled, possibly collapsible and asynchronously refreshed panel.
  /// </summary>
  [Serializable]
  public abstract class ContainerDefinition : ControlDefinition
  {
    public List<ControlDefinition> Controls { get; set; } = new List<ControlDefinition>();

    public bool RenderContentOnStart { get; set; }

    public string AfterRefreshScript { get; set; }

    public DynamicValue<bool> Collapsible { get; set; }

    public DynamicValue<bool> IsCollapsed { get; set; }

    public DynamicValue<string> Title { get; set; }

    public bool IsAsynchronous { get; set; }

    public bool AttachHeader { get; set; }

    public bool RefreshActionPanel { get; set; }

    public override IntegrityCheck Check(IntegrityContext a_context)
    {
      var check = base.Check(a_context);
      foreach (var control in Controls)
        check.AddRange(control.Check(a_context));
      return check;
    }
  }

  /// <summary>
  /// A portlet: a container with a grid of rows and columns.
  /// </summary>
  [Serializable]
  public class ComplexControlDefinition : ComplexControlDefinitionBase
  {
  }

  /// <summary>
  /// A stored form: its controls, the data structure of the record it edits, its validations, rights, scripts and
  /// the handlers run as its data is loaded, created and set.
  /// </summary>
  [Serializable]
  public class FormDefinition : ComplexControlDefinition, IMainForm
  {
    public bool UseNewDataStructures { get; set; }

    public VtsSchemaSpec DeclaredDataStructure { get; set; }

    public VtsSchemaMapInPlace InitialMapping { get; set; }

    /// <summary>
    /// The data structures (version ids) of the form's further data sources, which its mappings may read.
    /// </summary>
    public List<Guid> DataSourceIds { get; set; } = new List<Guid>();

    public DynamicValue<VersionId> DataSource { get; set; }

    public List<RelationValues> FormValidation { get; set; } = new List<RelationValues>();

    public string JavaScriptOnPage { get; set; }

    public DynamicValue<string> FormName { get; set; }

    public DynamicValue<VersionId> Right { get; set; }

    public ActionDataPanelDefinition ActionPanelDefinition { get; set; }

    public DynamicHandler AfterDataLoaded { get; set; }

    public DynamicHandler AfterDataCreated { get; set; }

    public DynamicHandler BeforeSetData { get; set; }

    public DynamicHandler PreRender { get; set; }

    public bool DisableIDsGenerate { get; set; }

    public bool CompactControlsInRows { get; set; }

    public DynamicValue<bool> SaveObjectAccessLog { get; set; } = new EmptyValue<bool>();

    public BeyondFormChangesMode BeyondFormChanges { get; set; }

    /// <summary>
    /// Whether the form is shown for prototyping (its controls' client ids published for the designer).
    /// </summary>
    public bool PrototypingMode { get; set; }

    [NonSerialized] private ISchemaMerger m_actionsSchemaMerger;

    /// <summary>
    /// Merges the record with the structures the form's actions add, once the form knows them.
    /// </summary>
    public ISchemaMerger ActionsSchemaMerger
    {
      get { return m_actionsSchemaMerger; }
      set { m_actionsSchemaMerger = value; }
    }

    [NonSerialized] private VTS2.Base.Data.SchemaRT.RecordSpecF m_initialSchemaExtended;

    /// <summary>
    /// The record's initial structure extended with what the form's actions add, which a record is checked against
    /// before an action, once the form knows it.
    /// </summary>
    public VTS2.Base.Data.SchemaRT.RecordSpecF InitialSchemaExtended
    {
      get { return m_initialSchemaExtended; }
      set { m_initialSchemaExtended = value; }
    }
  }

  /// <summary>
  /// Gives a record in a merged data structure, with the values of the record it is given.
  /// </summary>
  public interface ISchemaMerger
  {
    DataRecord EvalData(DataRecord a_record);
  }

  /// <summary>
  /// A group of controls shown together, side by side or one under another.
  /// </summary>
  [Serializable]
  public class FormGroupDefinition : ContainerDefinition
  {
    public bool IsVerticalLayout { get; set; }
  }

  /// <summary>
  /// Controls flowing one after another instead of in a grid.
  /// </summary>
  [Serializable]
  public class FlowLayoutContainerDefinition : ContainerDefinition
  {
    public bool IsVerticalLayout { get; set; }
  }

  /// <summary>
  /// The tab strip of a form; its controls are its tabs.
  /// </summary>
  [Serializable]
  public class TabsDefinition : ContainerDefinition
  {
    public Dictionary<string, DynamicValue<string>> ButtonTexts { get; set; }

    public Dictionary<string, DynamicValue<string>> ButtonTooltips { get; set; }

    public Dictionary<string, DynamicValue<string>> ButtonStyles { get; set; }

    public Dictionary<string, Guid?> ButtonIcons { get; set; }

    public ListLoadingMode ListLoadingMode { get; set; }

    public TabsLoadingMode TabsLoadingMode { get; set; }

    public TabModes TabMode { get; set; }
  }

  /// <summary>
  /// One tab of a tab strip.
  /// </summary>
  [Serializable]
  public class TabDefinition : ComplexControlDefinitionBase
  {
    public string Text { get; set; }
  }

  /// <summary>
  /// Another stored form shown inside this one, on a part of its record.
  /// </summary>
  [Serializable]
  public class SubFormDefinition : ContainerDefinition
  {
    public DynamicValue<VersionId> FormId { get; set; }

    public DynamicValue<bool> LoadSubFormCondition { get; set; }

    public DynamicValue<string> FormDataSource { get; set; } = new EmptyValue<string>();

    public bool RenderContentOnly { get; set; }

    /// <summary>
    /// The form shown, when it is fixed in the definition rather than read from the version server.
    /// </summary>
    public FormsCache.Entry ConstForm { get; set; }

    /// <summary>
    /// The sub-form's checked definition from the forms cache.
    /// </summary>
    public FormsCache.Entry GetFromFormsCache(VersionId a_formId, IntegrityContext a_context, IRecordSpec a_recordSpec, bool a_refresh, bool a_deep)
    {
      return FormsCache.Shared.GetValidDefinition(a_formId, a_context, a_recordSpec, a_refresh, new List<VTS2.Base.Data.RecordSpec>(), a_deep);
    }
  }
}

namespace RentaRel.BusinessPlatform.Forms.Enums
{
  /// <summary>
  /// Where a list of repeated sub-records shows its add button.
  /// </summary>
  public enum AddButtonLocations
  {
    BottomStatic,
    Header,
    Right,
    Both
  }
}

namespace RentaRel.BusinessPlatform.Forms.ControlDefinitions
{
  /// <summary>
  /// A list repeating its controls for each sub-record of a list in the form's record.
  /// </summary>
  [Serializable]
  public class ListDefinition : ContainerDefinition
  {
    public AddButtonLocations AddButtonLocation { get; set; }

    public VtsPathWrapper MainDataSource { get; set; }

    public ListMode Mode { get; set; }

    /// <summary>
    /// The controls repeated for each element, and those of the header row shown above them.
    /// </summary>
    public ComplexControlDefinition RowDefinition { get; set; }

    public ComplexControlDefinition FirstRowDefinition { get; set; }

    public bool FirstRowAsHeader { get; set; }

    public DynamicValue<string> EmptyListMessage { get; set; }

    public DynamicValue<bool> ShowAddButton { get; set; }
    public DynamicValue<string> AddButtonCaption { get; set; }
    public DynamicValue<string> AddButtonTooltip { get; set; }
    public DynamicValue<string> AddButtonStyles { get; set; } = new EmptyValue<string>();
    public string AddButtonImage { get; set; }
    public Guid? AddButtonImageId { get; set; }

    public DynamicValue<bool> ShowDeleteButton { get; set; }
    public DynamicValue<bool> CanRemoveElement { get; set; }
    public DynamicValue<string> UnableToRemoveElementMessage { get; set; }
    public DeleteButtonLocations DeleteButtonLocation { get; set; }
    public DynamicValue<string> DeleteButtonCaption { get; set; }
    public DynamicValue<string> DeleteButtonTooltip { get; set; }
    public DynamicValue<string> DeleteButtonStyles { get; set; } = new EmptyValue<string>();
    public string DeleteButtonImage { get; set; }
    public Guid? DeleteButtonImageId { get; set; }
    public ElementDeleteMode DeleteMode { get; set; }
    public bool DeleteWithConfirmation { get; set; }
    public DynamicValue<string> DeleteConfirmationDialogTitle { get; set; }
    public DynamicValue<string> DeleteConfirmationText { get; set; }

    public DynamicHandler ElementInitNew { get; set; }
    public DynamicHandler ElementAdded { get; set; }
    public DynamicHandler ElementDeleted { get; set; }
  }
}
