using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ActionData;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Core.Blocks;

namespace RentaRel.BusinessPlatform.TransformationServicesPlugin.Actions.FormActions
{
  /// <summary>
  /// Runs a transformation package on each record the input path leads to from the form's record (a fixed
  /// sub-package, or the package whose path a field of the record names), maps its output back and tells the user how
  /// the runs ended.
  /// </summary>
  [Serializable]
  public class RunPackageFormActionData : FormActionData
  {
    public VtsPathWrapper InputParametersRoot { get; set; }

    public VtsSchemaMapInPlace OutputMapInPlace { get; set; }

    public DynamicValue<string> StartedMessage { get; set; }

    public List<FinishStatusInfoDv> FinishStatuses { get; set; } = new List<FinishStatusInfoDv>();

    /// <summary>
    /// Tells whether each record names the package to run (in the field <see cref="PackageFacade.DynamicPkgFldIdx"/>).
    /// </summary>
    public bool DynamicPkgPath { get; set; }

    public PackageContext SubPackage { get; set; }

    public PackageFacade _pkgFacade { get; set; } = new PackageFacade();
  }

  /// <summary>
  /// A message shown when enough runs ended with an error level in a range (<see cref="LevelMax"/> 0: no upper bound).
  /// </summary>
  [Serializable]
  public class FinishStatusInfoDv
  {
    /// <summary>
    /// OK, WARNING or ERROR.
    /// </summary>
    public string StatusName { get; set; }

    public int LevelMin { get; set; }

    public int LevelMax { get; set; }

    public int CountMin { get; set; }

    public DynamicValue<string> Message { get; set; }
  }

  /// <summary>
  /// The package as the form sees it: the schema its output takes in the form's record and the field naming a dynamic
  /// package.
  /// </summary>
  [Serializable]
  public class PackageFacade
  {
    public RecordSpecF OutputRec { get; set; }

    public int DynamicPkgFldIdx { get; set; }

    public PackageFacadeRunner CreateRunner() => new PackageFacadeRunner();
  }

  /// <summary>
  /// Runs packages on records and keeps the highest error level of its runs.
  /// </summary>
  public class PackageFacadeRunner
  {
    public long? MaxErrorLevel { get; private set; }

    /// <summary>
    /// Runs the package the runner given makes (none: nothing runs) on the record.
    /// </summary>
    public void Run(DataRecord a_record, string a_user, Func<IPackageRunner> a_runner)
    {
      var runner = a_runner();
      if (runner == null)
        return;
      var level = runner.Run(a_record, a_user);
      MaxErrorLevel = Math.Max(MaxErrorLevel ?? level, level);
    }
  }
}
