using System;
using RentaRel.archITekt.Core.Api.Algorithms.Selectors;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using VTS2.Base.Data;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Input;
using VTS2.Core.Links;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin
{
  /// <summary>
  /// A run of one model: the aggregates its file declares, computed on a record of its data space (inputs in the
  /// record's fields, results under the file's output path) by the SDO engine's blocks in a package. The engine keeps
  /// the valid version of each file, so that is the version a selector's date gets.
  /// </summary>
  public class ModelRunnable
  {
    private readonly MetaDescription m_model;
    private readonly ISdoSpaceCatalog m_spaces;

    internal ModelRunnable(MetaDescription a_model, ISdoSpaceCatalog a_spaces)
    {
      m_model = a_model;
      m_spaces = a_spaces;
    }

    /// <summary>
    /// A new record of the model's data space, its inputs and results empty.
    /// </summary>
    public IMdDataStructure CreateDataStructure(Guid a_modelId, DateVersionSelector a_selector)
    {
      return new MdDataGroup(new DataRecord(m_spaces.Get(m_model.DataSpace).LoadSchema().Clone().RootRecord));
    }

    /// <summary>
    /// Computes the model's results in the structure.
    /// </summary>
    public void Execute(IMdDataStructure a_structure, DateVersionSelector a_selector)
    {
      Execute(((MdDataGroup)a_structure).Record, Guid.Empty, a_selector);
    }

    /// <summary>
    /// Computes the model's results in the record (of the model's data space schema).
    /// </summary>
    public void Execute(DataRecord a_record, Guid a_modelId, DateVersionSelector a_selector)
    {
      var package = new PackageContext { Name = m_model.DataSpace };
      var input = package.AddBlock(new MemoryInput { Schema = (RecordSpec)a_record.RecordSpec });
      input.Records.Add(a_record);
      LinkPort last = input.Output;
      foreach (var aggregate in m_model.Aggregates)
      {
        var sdo = package.AddBlock(new SdoBlock { DataSpace = m_model.DataSpace, Aggregate = AggregatePath.GetFullPath(aggregate.Name, m_model.OutputPath), RootPath = SchemaPath.Root });
        package.Link(last, sdo.Input);
        last = sdo.Output;
      }
      var output = package.AddBlock(new OutputPortBlock());
      package.Link(last, output.Input);
      package.Run();
    }
  }
}
