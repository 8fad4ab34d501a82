using System;
using System.Collections.Concurrent;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;

namespace RentaRel.BusinessPlatform.Lists {
  /// <summary>
  /// The data tree a list's row is seen as by expressions ("List"): one field per data column of the list, by list.
  /// </summary>
  public class ListColumnTreeCache {
    private readonly ConcurrentDictionary<Guid, ListColumnTree> m_trees = new ConcurrentDictionary<Guid, ListColumnTree>();

    public static ListColumnTreeCache Instance { get; } = new ListColumnTreeCache();

    /// <summary>
    /// The tree of the list <paramref name="a_listId"/>, made from its valid definition on first use.
    /// </summary>
    public ListColumnTree GetTree(VersionId a_listId) {
      return m_trees.GetOrAdd(a_listId.Id, a_id => new ListColumnTree(ListDefinition.LoadFromVersionServerCache(a_listId)));
    }
  }

  /// <summary>
  /// The record schema of a list's rows.
  /// </summary>
  public class ListColumnTree {
    private readonly RecordSpec m_record;

    public ListColumnTree(ListDefinition a_definition) {
      var schema = new SchemaSpec();
      m_record = new RecordSpec(schema, "List");
      schema.RootRecord = m_record;
      foreach (var column in a_definition?.Config.DataColumns ?? new System.Collections.Generic.List<Columns.Interfaces.IColumn>()) {
        m_record.Fields.Add(new FieldSpec(schema, column.Name) { Type = TypeOf(column.DataType) });
      }
    }

    /// <summary>
    /// The schema of the rows (for an expression group's data provider; <paramref name="a_host"/> is not used).
    /// </summary>
    public RecordSpec SchemaGetter(object a_host = null) => m_record;

    private static Vts2Type TypeOf(string a_dataType) {
      var type = string.IsNullOrEmpty(a_dataType) ? null : Type.GetType(a_dataType, false, true) ?? Type.GetType("System." + a_dataType, false, true);
      if (type == typeof(int) || type == typeof(long) || type == typeof(short)) return new Vts2Long();
      if (type == typeof(decimal)) return new Vts2Decimal();
      if (type == typeof(double) || type == typeof(float)) return new Vts2Double();
      if (type == typeof(DateTime)) return new Vts2DateTime();
      if (type == typeof(bool)) return new Vts2Boolean();
      if (type == typeof(Guid)) return new Vts2Guid();
      return new Vts2String();
    }
  }
}
