using System;
using RentaRel.BusinessPlatform.Common.ComponentFactory;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;

namespace RentaRel.BusinessPlatform.Lists.ActionData
{
  /// <summary>
  /// Deletes the selected elements of the data structure given.
  /// </summary>
  [Serializable]
  public class DeleteActionData : BaseListActionData
  {
    public DynamicValue<VersionId> Version { get; set; }

    public DynamicValue<string> ElementDeletedMessage { get; set; }

    public DynamicValue<string> ElementsDeletedMessage { get; set; }

    /// <summary>
    /// When an element is still referenced by others.
    /// </summary>
    public DynamicValue<string> ElementReferencedMessage { get; set; }
  }

  /// <summary>
  /// Links an element chosen in a popup list to the list's parent element, into the parent's list at
  /// <see cref="ListDataSource"/> (the first part of the path names the structure).
  /// </summary>
  [Serializable]
  public class LinkElementActionData : BaseListActionData
  {
    /// <summary>
    /// The list the element is chosen from.
    /// </summary>
    public VersionId Version { get; set; }

    public string PopupHeight { get; set; }

    public string PopupWidth { get; set; }

    public DynamicValue<VersionId> ParentElementVersion { get; set; }

    public string ListDataSource { get; set; }

    public DynamicValue<string> ElementLinkedMessage { get; set; }

    public DynamicValue<string> ElementsLinkedMessage { get; set; }
  }

  /// <summary>
  /// Removes the selected elements from the parent element's list at <see cref="ListDataSource"/>.
  /// </summary>
  [Serializable]
  public class UnlinkElementActionData : BaseListActionData
  {
    public DynamicValue<VersionId> ParentElementVersion { get; set; }

    public string ListDataSource { get; set; }

    public DynamicValue<string> ElementUnlinkedMessage { get; set; }

    public DynamicValue<string> ElementsUnlinkedMessage { get; set; }
  }

  /// <summary>
  /// Runs mappings on the selected elements.
  /// </summary>
  [Serializable]
  public class ExecuteMappingsActionData : BaseListActionData
  {
    public DynamicValue<VersionId> DsVersion { get; set; }

    public MappingsCollectionList Mappings { get; set; }

    public DynamicValue<string> Message { get; set; }
  }

  /// <summary>
  /// Calculates a formula for what it does, on the selected element when one is required.
  /// </summary>
  [Serializable]
  public class ExecuteFormulaActionData : BaseListActionData
  {
    public bool ForceElementSelection { get; set; }

    public FormulaComponent Formula { get; set; }
  }

  /// <summary>
  /// Where the name of a downloaded file comes from.
  /// </summary>
  public enum FileNameDeterminationTypes
  {
    FromDatabase,
    FromUser,
    FromFormula
  }

  /// <summary>
  /// The name of a downloaded file: a field, a text, or a formula.
  /// </summary>
  [Serializable]
  public class BinaryFileName
  {
    public FileNameDeterminationTypes FileNameDetermination { get; set; }

    public string MappedPathNameFromDatabase { get; set; }

    public string MappedPathNameFromUser { get; set; }

    public FormulaComponent MappedPathNameFromFormula { get; set; }
  }

  /// <summary>
  /// Downloads the file held in a binary field of the selected element.
  /// </summary>
  [Serializable]
  public class BinaryOpenActionData : BaseListActionData
  {
    public DynamicValue<VersionId> DsVersion { get; set; }

    public string MappedPathBin { get; set; }

    public BinaryFileName FileName { get; set; } = new BinaryFileName();

    public DynamicValue<string> NoFileMessage { get; set; }
  }

  /// <summary>
  /// Exports the list's rows of the range given to a file.
  /// </summary>
  [Serializable]
  public class ExportListActionData : BaseListActionData
  {
    public enum ExportRanges
    {
      ActivePage,
      All,
      SelectedRows
    }

    public ExportRanges ExportRange { get; set; }
  }
}
