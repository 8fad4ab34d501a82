// Stands in for VTS2.Core.Blocks.OutputPortBlock, the block through which a VTS2 package hands its records (and their schema) to whoever runs it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.RecordDefFormat;
using VTS2.Base.Data.Query;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks {
  /// <summary>
  /// The output of a package. Its schema is the schema of the records reaching its input, or,
  /// with the input unlinked, the schema declared on the block.
  /// </summary>
  public class OutputPortBlock : BaseBlock, IStoredBlock {
    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Inport)]
    public LinkPort Input;

    /// <summary>
    /// Gets or sets the schema declared for an unlinked input.
    /// </summary>
    [XmlIgnore]
    public RecordSpec Schema { get; set; }

    /// <summary>
    /// Gets or sets whether <see cref="CachedSchema"/> may stand for the computed schema.
    /// </summary>
    [XmlIgnore]
    public bool ShouldCacheSchema { get; set; }

    /// <summary>
    /// Gets or sets the last schema computed.
    /// </summary>
    [XmlIgnore]
    public SchemaSpec CachedSchema { get; set; }

    /// <summary>
    /// Gets the records that reached the block in the last run.
    /// </summary>
    [XmlIgnore]
    public List<DataRecord> Records { get; } = new List<DataRecord>();

    protected internal override bool IsInputBlock() => false;

    protected internal override bool IsOutputBlock() => true;

    /// <summary>
    /// The schema of the package's output.
    /// </summary>
    public RecordSpec Output_GetRecordSchema() {
      var schema = Input.Link != null ? Input.GetRecordSchema() as RecordSpec : Schema;
      if (schema != null) {
        CachedSchema = schema.WrapInNewSchema();
      }
      return schema;
    }

    protected internal override void InitProcessing() {
      Records.Clear();
    }

    protected internal override bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context) {
      if (Input.Link == null) {
        return false;
      }
      var record = Input.Link.GetData(a_what, a_context);
      if (record == null) {
        return false;
      }
      lock (Records) {
        Records.Add(record);
      }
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
