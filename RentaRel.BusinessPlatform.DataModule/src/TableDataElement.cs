using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.Data;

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
      RecordSpec = new TableRecordSpec(a_columnTypes) { StructureVersionId = a_structureVersionId };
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
      public TableRecordSpec(Dictionary<string, Type> a_columnTypes)
      {
        ChildFields = a_columnTypes.Select(c => (IFieldSpec)new ColumnFieldSpec(c.Key, c.Value)).ToList();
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
      public ColumnFieldSpec(string a_name, Type a_type)
      {
        Name = a_name;
        Type = a_type == typeof(string) ? new TextType() : a_type == typeof(DateTime) ? new DateTimeType() : a_type == typeof(int) ? (IFieldType)new IntType() : new OtherType(a_type);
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

    private sealed class DateTimeType : OtherType, IFieldTypeDateTime
    {
      public DateTimeType() : base(typeof(DateTime))
      {
      }
    }
  }
}
