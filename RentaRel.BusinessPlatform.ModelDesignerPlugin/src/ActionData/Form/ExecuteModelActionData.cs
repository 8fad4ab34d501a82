using System;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.VersionServer;
using MappingsMechanismBLL.Mappings;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin.ActionData.Form
{
  /// <summary>
  /// What a form's run of a model or decision table takes: the version valid at <see cref="ModelDateTime"/> (none:
  /// now); on a form of data structures, the mappings writing the model's inputs from the record and the record from
  /// the model's results; on a form of new data structures, the record the input path leads to, run in place with the
  /// output schema, and the map taking the results into the form's record.
  /// </summary>
  [Serializable]
  public abstract class ModelActionData : FormActionData
  {
    public DynamicValue<DateTime> ModelDateTime { get; set; }

    public MappingsCollectionList MappingsBefore { get; set; }

    public MappingsCollectionList MappingsAfter { get; set; }

    public VtsPathWrapper InputParametersRoot { get; set; }

    /// <summary>
    /// The model run on a form of new data structures.
    /// </summary>
    public VersionId MappingSource { get; set; }

    public RecordSpecF OutputStruct { get; set; }

    public VtsSchemaMapInPlace OutputMapInPlace { get; set; }
  }

  /// <summary>
  /// Runs a model (on a form of data structures, the model <see cref="ModelId"/>).
  /// </summary>
  [Serializable]
  public class ExecuteModelActionData : ModelActionData
  {
    public VersionId ModelId { get; set; }
  }
}
