// Stands in for VTS2.Core.Blocks.Output.DbOutput, the VTS2 block that writes records to a database table (no database is reached here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using VTS2.Base.Data;
using VTS2.Base.Data.Query;
using VTS2.Base.Data.Writers.Database;
using VTS2.Core.Links;

namespace VTS2.Core.Blocks.Output {
  /// <summary>
  /// Writes the records reaching it to <see cref="TableName"/> in <see cref="DataSourceName"/>.
  /// Running it needs a database, which this stand-in does not reach.
  /// </summary>
  public class DbOutput : BaseBlock {
    [XmlIgnore]
    [PortInfo(PortInfoAttribute.IO.Inport)]
    public LinkPort Input;

    [XmlAttribute]
    public string DataSourceName { get; set; }

    [XmlAttribute]
    public string TableName { get; set; }

    /// <summary>
    /// Gets or sets the environment the data source is taken from.
    /// </summary>
    [XmlIgnore]
    public EnvironmentRef Environment { get; set; }

    /// <summary>
    /// Gets or sets what the writer found about its table.
    /// </summary>
    [XmlIgnore]
    public DbOutputImplementation Implementation { get; set; }

    protected internal override bool IsInputBlock() => false;

    protected internal override bool IsOutputBlock() => true;

    protected internal override bool ProcessData(LinkPort a_caller, QueryRecord a_what, RuntimeThreadContext a_context) {
      throw new NotSupportedException("Writing to database data source '" + DataSourceName + "' is not available in this engine.");
    }
  }

  /// <summary>
  /// A named environment (e.g. test, production).
  /// </summary>
  public class EnvironmentRef {
    public EnvironmentRef(string a_value) {
      Value = a_value;
    }

    public string Value { get; }
  }

  /// <summary>
  /// What a database writer knows about its table: the columns of the incoming schema it lacks.
  /// </summary>
  public class DbOutputImplementation {
    public DbOutputImplementation(string a_table, IEnumerable<string> a_columns) {
      Table = a_table;
      Columns = new HashSet<string>(a_columns, StringComparer.OrdinalIgnoreCase);
    }

    public string Table { get; }

    /// <summary>
    /// Gets the columns the table has.
    /// </summary>
    public ISet<string> Columns { get; }

    /// <summary>
    /// Gets or sets the schema of the records written.
    /// </summary>
    public RecordSpec Schema { get; set; }

    /// <summary>
    /// Gets the fields of <see cref="Schema"/> the table lacks.
    /// </summary>
    public IEnumerable<SchemaMismatch> SchemaMismatches =>
      Schema == null ? Enumerable.Empty<SchemaMismatch>() : Schema.Fields.Where(f => !Columns.Contains(f.Name)).Select(f => new SchemaMismatch(Table, f, false)).ToList();
  }
}
