// Stands in for VTS2.Core.Blocks.Input.DbInput, the VTS2 block that reads records with an SQL query (no database is reached here).
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.RecordDefFormat;
using VTS2.Base.Data.Query;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks.Input {
  /// <summary>
  /// Reads the records of <see cref="Query"/> from <see cref="DataSourceName"/>. Its schema is
  /// declared on the block; running it needs a database, which this stand-in does not reach.
  /// </summary>
  public class DbInput : BaseBlock, IStoredBlock {
    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Outport)]
    public LinkPort Output;

    /// <summary>
    /// Gets or sets the SQL query.
    /// </summary>
    [XmlAttribute]
    public string Query { get; set; }

    /// <summary>
    /// Gets or sets the data source name.
    /// </summary>
    [XmlAttribute]
    public string DataSourceName { get; set; }

    /// <summary>
    /// Gets or sets the schema of the query's records.
    /// </summary>
    [XmlIgnore]
    public RecordSpec Schema { get; set; }

    protected internal override bool IsInputBlock() => true;

    protected internal override bool IsOutputBlock() => false;

    public RecordSpec Output_GetRecordSchema() => Schema;

    protected internal override bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context) {
      throw new NotSupportedException("Reading from database data source '" + DataSourceName + "' is not available in this engine.");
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
