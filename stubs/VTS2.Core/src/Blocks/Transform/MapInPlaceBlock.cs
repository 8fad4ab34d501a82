// Stands in for VTS2.Core.Blocks.Transform.MapInPlaceBlock, the block that runs a "map in place" on every record passing it.
using System.Collections.Generic;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Query;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks.Transform {
  /// <summary>
  /// Maps every record passing from its input to its output port.
  /// </summary>
  public class MapInPlaceBlock : BaseBlock {
    private ThreadDataStore<MapThreadData, MapInPlaceBlock> m_threadData;

    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Inport)]
    public LinkPort Input;

    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Outport)]
    public LinkPort Output;

    /// <summary>
    /// Gets or sets the map.
    /// </summary>
    [XmlIgnore]
    public SchemaMapInPlace MapInPlace { get; set; } = new SchemaMapInPlace(new SchemaSpec());

    protected internal override bool IsInputBlock() => false;

    protected internal override bool IsOutputBlock() => false;

    /// <summary>
    /// The schema after the map.
    /// </summary>
    public RecordSpec Output_GetRecordSchema() {
      var input = Input.GetRecordSchema();
      if (input == null) {
        return null;
      }
      var errors = new List<SchemaError>();
      var result = MapInPlace.EvalSchema(false, input, errors).RootRecordSafe();
      foreach (var error in errors) {
        AddError(error.Message);
      }
      return result;
    }

    public override void AfterDeserialization(PackageContext a_context) {
      base.AfterDeserialization(a_context);
      FixInBlock(MapInPlace);
    }

    protected internal override void InitProcessing() {
      FixInBlock(MapInPlace);
      m_threadData = new ThreadDataStore<MapThreadData, MapInPlaceBlock>(this);
    }

    protected internal override void InitProcessingThread(RuntimeThreadContext a_context) {
      var data = m_threadData[a_context];
      data.SmipRunner = new SchemaMapInPlace.Runner(MapInPlace, data, MapInPlace_ValidationErrorAdded, DictRepo);
    }

    protected internal override bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context) {
      var record = Input.Link.GetData(a_what, a_context);
      if (record == null) {
        return !Input.IsOtherSideEof(a_context);
      }
      var data = m_threadData[a_context];
      data.InputRecord = record;
      Output.Link?.PutData(MapInPlace.EvalData(data), a_context);
      return true;
    }

    /// <summary>
    /// The map's data of one thread.
    /// </summary>
    public class MapThreadData : BlockRunner<MapInPlaceBlock>, SchemaMapInPlace.IMappingThreadData {
    }
  }
}
