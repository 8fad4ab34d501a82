// Stands in for VTS2.Base.Data.Writers.Database, how a VTS2 database writer compares a record schema with its table and scripts the changes.
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data.Types;
using Vision.DataAccess;

namespace VTS2.Base.Data.Writers.Database {
  /// <summary>
  /// The kind of a change script step.
  /// </summary>
  public enum OperationType {
    CreateTable,
    AddColumn,
    AlterColumn,
    CreateTableIndexes
  }

  /// <summary>
  /// One step of a change script.
  /// </summary>
  public class ChangeOperation {
    public ChangeOperation(OperationType a_type, string a_text) {
      Type = a_type;
      OperationText = a_text;
    }

    public OperationType Type { get; }

    public string OperationText { get; }
  }

  /// <summary>
  /// The steps that bring a table in line with a record schema.
  /// </summary>
  public class ChangeScript {
    public ChangeScript(IEnumerable<ChangeOperation> a_operations) {
      Operations = a_operations.ToList();
    }

    public IReadOnlyList<ChangeOperation> Operations { get; }
  }

  /// <summary>
  /// A field of the record schema that its table lacks, or holds with another type.
  /// </summary>
  public class SchemaMismatch {
    public SchemaMismatch(string a_table, FieldSpec a_field, bool a_columnExists) {
      Table = a_table;
      Field = a_field;
      ColumnExists = a_columnExists;
    }

    public string Table { get; }

    public FieldSpec Field { get; }

    /// <summary>
    /// Gets whether the column exists with another type (else it is missing).
    /// </summary>
    public bool ColumnExists { get; }

    /// <summary>
    /// The script that adds or alters the column (and indexes it when asked).
    /// </summary>
    public ChangeScript GetChangeScript(bool a_withIndexes, ClientParams.DialectTypes a_dialect) {
      var column = Quote(Field.Name, a_dialect) + " " + SqlType(Field.Type, a_dialect) + (Field.Mandatory ? " NOT NULL" : " NULL");
      var operations = new List<ChangeOperation> {
        ColumnExists
          ? new ChangeOperation(OperationType.AlterColumn, "ALTER TABLE " + Table + " ALTER COLUMN " + column)
          : new ChangeOperation(OperationType.AddColumn, "ALTER TABLE " + Table + " ADD " + column)
      };
      if (a_withIndexes) {
        operations.Add(new ChangeOperation(OperationType.CreateTableIndexes, "CREATE INDEX IX_" + Table.Replace(".", "_") + "_" + Field.Name + " ON " + Table + " (" + Quote(Field.Name, a_dialect) + ")"));
      }
      return new ChangeScript(operations);
    }

    private static string Quote(string a_name, ClientParams.DialectTypes a_dialect) {
      return a_dialect == ClientParams.DialectTypes.SqlServer ? "[" + a_name + "]" : "\"" + a_name + "\"";
    }

    private static string SqlType(Vts2Type a_type, ClientParams.DialectTypes a_dialect) {
      switch (a_type) {
        case Vts2Decimal d: return "DECIMAL(" + d.Precision + "," + d.Scale + ")";
        case Vts2Long _: return "BIGINT";
        case Vts2Double _: return a_dialect == ClientParams.DialectTypes.SqlServer ? "FLOAT" : "DOUBLE PRECISION";
        case Vts2Boolean _: return a_dialect == ClientParams.DialectTypes.SqlServer ? "BIT" : "BOOLEAN";
        case Vts2DateTime _: return a_dialect == ClientParams.DialectTypes.SqlServer ? "DATETIME2" : "TIMESTAMP";
        case Vts2Guid _: return a_dialect == ClientParams.DialectTypes.SqlServer ? "UNIQUEIDENTIFIER" : "UUID";
        default: return a_dialect == ClientParams.DialectTypes.SqlServer ? "NVARCHAR(MAX)" : "TEXT";
      }
    }
  }
}
