using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.archITekt.Core.Data;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// A data element kept in the table of its data structure: one column a field (the dots of a nested field's path
  /// written as underscores), ID its id; MODIFIED_ON and MODIFIED_BY, where the table has them, its audit fields.
  /// A path naming no column is a list of the element where its table is there (<see cref="TableDataList"/>).
  /// </summary>
  public sealed class TableDataElement : IDataComplex
  {
    public const string IdColumn = "ID";
    public const string ModifiedOnColumn = "MODIFIED_ON";
    public const string ModifiedByColumn = "MODIFIED_BY";

    private readonly Dictionary<string, object> m_values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    private readonly string m_table;

    /// <param name="a_table">The table the element is kept in, when not its structure's own (an entry of a list).</param>
    public TableDataElement(Guid a_structureVersionId, Dictionary<string, Type> a_columnTypes, string a_table = null)
    {
      m_table = a_table;
      StructureVersionId = a_structureVersionId;
      ColumnTypes = a_columnTypes;
      RecordSpec = new TableRecordSpec(a_columnTypes, (string)EntityObject) { StructureVersionId = a_structureVersionId };
    }

    public Guid StructureVersionId { get; }

    /// <summary>
    /// The table's columns and the types of their values.
    /// </summary>
    public Dictionary<string, Type> ColumnTypes { get; }

    public IRecordSpec RecordSpec { get; }

    public int Id => m_values.TryGetValue(IdColumn, out var id) && id != null ? Convert.ToInt32(id) : 0;

    public object EntityObject => m_table ?? DataModuleTables.GetTableName(StructureVersionId);

    public object Get(string a_path)
    {
      if (m_values.TryGetValue(Column(a_path), out var value) || ColumnTypes.ContainsKey(Column(a_path)))
        return value;
      return TableDataList.Of(this, Column(a_path));
    }

    public void Set(string a_path, object a_value)
    {
      m_values[Column(a_path)] = a_value;
    }

    /// <summary>
    /// A table row is no dictionary element.
    /// </summary>
    public Guid GetDictionaryId() => Guid.Empty;

    private static string Column(string a_path) => a_path.Replace('.', '_');

    private sealed class TableRecordSpec : IRecordSpec, IStructureRecordSpec
    {
      public TableRecordSpec(Dictionary<string, Type> a_columnTypes, string a_table)
      {
        ChildFields = a_columnTypes.Select(c => (IFieldSpec)new ColumnFieldSpec(c.Key, c.Value, a_table)).ToList();
      }

      public IEnumerable<IFieldSpec> ChildFields { get; }

      public bool IsDictionary => false;

      public Guid StructureVersionId { get; set; }

      public ISchemaObject GetStructObject(string a_path)
      {
        return ChildFields.FirstOrDefault(f => f.Name.Equals(Column(a_path), StringComparison.OrdinalIgnoreCase));
      }
    }

    private sealed class ColumnFieldSpec : IFieldSpec
    {
      public ColumnFieldSpec(string a_name, Type a_type, string a_table)
      {
        Name = a_name;
        Type = a_type == typeof(string) ? new TextType() : a_type == typeof(DateTime) ? new DateTimeType() : a_type == typeof(int) ? (IFieldType)new IntType()
          : a_type == typeof(decimal) ? new DecimalType(a_table, a_name) : new OtherType(a_type);
      }

      public string Name { get; }

      public IFieldType Type { get; }

      public bool IsAuditType => AuditTypeValue != 0;

      public int AuditTypeValue =>
        Name.Equals(ModifiedOnColumn, StringComparison.OrdinalIgnoreCase) ? 2 : Name.Equals(ModifiedByColumn, StringComparison.OrdinalIgnoreCase) ? 3 : 0;
    }

    private class OtherType : IFieldType
    {
      public OtherType(Type a_type)
      {
        ClrType = a_type;
      }

      public Type ClrType { get; }

      public string ClrTypeName => ClrType.Name;
    }

    private sealed class TextType : OtherType, IFieldTypeText
    {
      public TextType() : base(typeof(string))
      {
      }

      public long Length => 0;
    }

    private sealed class IntType : OtherType, IFieldTypeInt
    {
      public IntType() : base(typeof(int))
      {
      }

      public int ByteLength => sizeof(int);
    }

    /// <summary>
    /// A numeric column: its declared precision and scale, read once asked for (0 and 0 when it declares none).
    /// </summary>
    private sealed class DecimalType : OtherType, IFieldTypeDecimal
    {
      private readonly Lazy<int[]> m_declared;

      public DecimalType(string a_table, string a_column) : base(typeof(decimal))
      {
        m_declared = new Lazy<int[]>(() =>
        {
          using (var reader = DataContext.Current().ExecuteReader("SELECT NUMERIC_PRECISION, NUMERIC_SCALE FROM INFORMATION_SCHEMA.COLUMNS WHERE UPPER(TABLE_NAME)=@T AND UPPER(COLUMN_NAME)=@C",
            new ADOParameter("@T", a_table.ToUpperInvariant(), DbType.String), new ADOParameter("@C", a_column.ToUpperInvariant(), DbType.String)))
            return reader.Read() ? new[] { reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0)), reader.IsDBNull(1) ? 0 : Convert.ToInt32(reader.GetValue(1)) } : new[] { 0, 0 };
        });
      }

      public int Precision => m_declared.Value[0];

      public int Scale => m_declared.Value[1];
    }

    private sealed class DateTimeType : OtherType, IFieldTypeDateTime
    {
      public DateTimeType() : base(typeof(DateTime))
      {
      }
    }
  }
}
