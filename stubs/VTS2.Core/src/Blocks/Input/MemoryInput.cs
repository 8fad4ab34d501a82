// Stands in for a VTS2 data source block: it sends records held in memory, shaped by a declared schema.
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.RecordDefFormat;
using VTS2.Base.Data.Query;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks.Input {
  /// <summary>
  /// Sends <see cref="Records"/>, one per step, through its output port.
  /// </summary>
  public class MemoryInput : BaseBlock, IStoredBlock {
    private readonly Dictionary<RuntimeThreadContext, int> m_positions = new Dictionary<RuntimeThreadContext, int>();

    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Outport)]
    public LinkPort Output;

    /// <summary>
    /// Gets or sets the schema of the records.
    /// </summary>
    [XmlIgnore]
    public RecordSpec Schema { get; set; }

    /// <summary>
    /// Gets the records sent.
    /// </summary>
    [XmlIgnore]
    public List<DataRecord> Records { get; } = new List<DataRecord>();

    protected internal override bool IsInputBlock() => true;

    protected internal override bool IsOutputBlock() => false;

    /// <summary>
    /// The schema of the records sent.
    /// </summary>
    public RecordSpec Output_GetRecordSchema() => Schema;

    protected internal override void InitProcessing() {
      m_positions.Clear();
    }

    protected internal override bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context) {
      int position;
      m_positions.TryGetValue(a_context, out position);
      if (position >= Records.Count) {
        return false;
      }
      m_positions[a_context] = position + 1;
      Output.Link?.PutData(Records[position], a_context);
      return true;
    }

    public void WriteContent(XElement a_element) {
      if (Schema != null) {
        a_element.Add(SchemaXml.ToXElement(Schema));
      }
    }

    public void ReadContent(XElement a_element) {
      var record = a_element.Element("Record");
      Schema = record == null ? null : SchemaXml.Read(record);
    }
  }
}
