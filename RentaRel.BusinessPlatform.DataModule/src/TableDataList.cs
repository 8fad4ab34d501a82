using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RentaRel.archITekt.Core.Data;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// A list of a data element: the elements linked to it, kept in the table of its structure followed by the list's
  /// name (DM_..._DOCUMENTS), a row (PARENT_ID, ID) for each element (ID) linked to the element (PARENT_ID).
  /// </summary>
  public sealed class TableDataList : IDataList
  {
    public const string ParentIdColumn = "PARENT_ID";

    private readonly TableDataElement m_parent;
    private readonly string m_table;
    private List<IDataElement> m_entries;

    private TableDataList(TableDataElement a_parent, string a_table)
    {
      m_parent = a_parent;
      m_table = a_table;
    }

    /// <summary>
    /// The list of the element named <paramref name="a_name"/>; null when its table is not there.
    /// </summary>
    public static TableDataList Of(TableDataElement a_parent, string a_name)
    {
      var table = DataModuleTables.GetTableName(a_parent.StructureVersionId) + "_" + a_name.ToUpperInvariant();
      var found = DataContext.Current().ExecuteScalar("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE UPPER(TABLE_NAME)=@T", new ADOParameter("@T", table, DbType.String));
      return Convert.ToInt32(found) > 0 ? new TableDataList(a_parent, table) : null;
    }

    private List<IDataElement> Entries
    {
      get
      {
        if (m_entries != null)
          return m_entries;
        m_entries = new List<IDataElement>();
        using (var reader = DataContext.Current().ExecuteReader("SELECT * FROM " + m_table + " WHERE " + ParentIdColumn + "=@P ORDER BY ID", new ADOParameter("@P", m_parent.Id, DbType.Int32)))
        {
          var columns = Enumerable.Range(0, reader.FieldCount).ToDictionary(reader.GetName, reader.GetFieldType, StringComparer.OrdinalIgnoreCase);
          while (reader.Read())
          {
            var entry = new TableDataElement(m_parent.StructureVersionId, columns, m_table);
            for (var i = 0; i < reader.FieldCount; i++)
              entry.Set(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i));
            m_entries.Add(entry);
          }
        }
        return m_entries;
      }
    }

    /// <summary>
    /// Links the stored element with the id to the list's element.
    /// </summary>
    public void Add(int a_id)
    {
      DataContext.Current().ExecuteNonQuery("INSERT INTO " + m_table + " (" + ParentIdColumn + ", ID) VALUES (@P, @ID)",
        new ADOParameter("@P", m_parent.Id, DbType.Int32), new ADOParameter("@ID", a_id, DbType.Int32));
      m_entries = null;
    }

    /// <summary>
    /// Unlinks the element from the list's element.
    /// </summary>
    public void Remove(IDataElement a_element)
    {
      DataContext.Current().ExecuteNonQuery("DELETE FROM " + m_table + " WHERE " + ParentIdColumn + "=@P AND ID=@ID",
        new ADOParameter("@P", m_parent.Id, DbType.Int32), new ADOParameter("@ID", a_element.Id, DbType.Int32));
      Entries.Remove(a_element);
    }

    public void Clear()
    {
      foreach (var entry in Entries.ToList())
        Remove(entry);
    }

    /// <summary>
    /// The list links stored elements only (<see cref="Add"/>).
    /// </summary>
    public IDataElement AddNew() => throw new NotSupportedException("A list links stored elements by their ids.");

    public int Count => Entries.Count;

    public IDataElement this[int a_index] => Entries[a_index];

    public IEnumerator<IDataElement> GetEnumerator() => Entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public object Get(string a_path) => throw new NotSupportedException("A list has no fields.");

    public void Set(string a_path, object a_value) => throw new NotSupportedException("A list has no fields.");

    public int Id => m_parent.Id;

    public object EntityObject => m_table;

    public IRecordSpec RecordSpec => m_parent.RecordSpec;

    public Guid GetDictionaryId() => Guid.Empty;
  }
}
