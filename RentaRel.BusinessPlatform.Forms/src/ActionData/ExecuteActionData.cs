using System;
using RentaRel.BusinessPlatform.Common.ComponentFactory;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using MappingsMechanismBLL.Mappings;
using VTS2.Base.Data;

namespace RentaRel.BusinessPlatform.Forms.ActionData
{
  /// <summary>
  /// Validates, maps and saves the form as its settings say.
  /// </summary>
  [Serializable]
  public class SaveActionData : FormActionData
  {
  }

  [Serializable]
  public class ExecuteMappingsAndSqlActionData : FormActionData
  {
  }

  /// <summary>
  /// Runs the given mappings on the form's element.
  /// </summary>
  [Serializable]
  public class ExecuteMappingsActionData : FormActionData
  {
    public MappingsCollectionList MappingsToExecute { get; set; }
  }

  /// <summary>
  /// Calculates a formula for what it does.
  /// </summary>
  [Serializable]
  public class ExecuteFormulaActionData : FormActionData
  {
    public FormulaComponent Formula { get; set; }
  }

  /// <summary>
  /// Downloads the file held in a binary field of the form, under the name a field or a value gives.
  /// </summary>
  [Serializable]
  public class BinaryOpenActionData : FormActionData
  {
    public VtsPathWrapper MappedPathBin { get; set; }

    public VtsPathWrapper MappedPathNameFromDatabase { get; set; }

    /// <summary>
    /// The field telling whether a gzip file is unpacked on download.
    /// </summary>
    public VtsPathWrapper UnPackGzipFiles { get; set; }

    /// <summary>
    /// The file name (a data path value takes it from <see cref="MappedPathNameFromDatabase"/>).
    /// </summary>
    public DynamicValue<string> FileNameDv { get; set; }

    /// <summary>
    /// From the binary field's record to the stored record holding it, for the initial and for the current
    /// structure of the form.
    /// </summary>
    public PathResolver ParentInitialResolver { get; set; }

    public PathResolver ParentResolver { get; set; }
  }
}
