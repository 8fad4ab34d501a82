using System;
using System.Collections.Generic;
using System.Data;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// Reads the data elements of data structures from their tables (<see cref="DataModuleTables"/>), through the
  /// default data context.
  /// </summary>
  public static class DmHelper
  {
    /// <summary>
    /// Reads the element with the id from the table of the data structure version; null when there is none.
    /// </summary>
    public static IDataElement GetDataElement(Guid a_structureVersionId, int a_id)
    {
      return ReadElement(a_structureVersionId, DataModuleTables.GetTableName(a_structureVersionId), a_id);
    }

    /// <summary>
    /// Reads an element of a list in the elements of a data structure: the list's elements are kept in the table of
    /// the structure followed by the list's name (the last part of its path, e.g. "DOC.ATTACHMENTS" gives
    /// DM_..._ATTACHMENTS); null when there is none.
    /// </summary>
    public static IDataElement GetDataElement(Guid a_structureVersionId, string a_listDataSource, int a_elementId)
    {
      var list = a_listDataSource.Substring(a_listDataSource.LastIndexOf('.') + 1).ToUpperInvariant();
      return ReadElement(a_structureVersionId, DataModuleTables.GetTableName(a_structureVersionId) + "_" + list, a_elementId);
    }

    /// <summary>
    /// Reads the element for a data access (which writes it back when it is saved); null without an id.
    /// </summary>
    public static IDataElement GetDataElement(Guid a_structureVersionId, int? a_id, IDataAccess a_dataAccess, bool a_saveAuditInfo = false, string a_businessContext = null)
    {
      return a_id.HasValue ? GetDataElement(a_structureVersionId, a_id.Value) : null;
    }

    /// <summary>
    /// Reads the element with the id (a number or its text) from the table of the data structure version.
    /// </summary>
    public static IDataElement GetDataElement(Guid a_structureVersionId, object a_id)
    {
      return GetDataElement(a_structureVersionId, Convert.ToInt32(a_id));
    }

    /// <summary>
    /// Reads the element for a data access from the table of the data structure version named by its id's text.
    /// </summary>
    public static IDataElement GetDataElement(string a_structureVersionId, object a_id, IDataAccess a_dataAccess, bool a_saveAuditInfo = false)
    {
      return GetDataElement(a_structureVersionId, a_id);
    }

    /// <summary>
    /// Reads the element with the id (a number) from the table of the data structure version named by its id's text.
    /// </summary>
    public static IDataElement GetDataElement(string a_structureVersionId, object a_id)
    {
      return GetDataElement(Guid.Parse(a_structureVersionId), Convert.ToInt32(a_id));
    }

    /// <summary>
    /// Makes a new, empty element of the data structure version, not yet stored.
    /// </summary>
    public static IDataElement CreateDataElement(Guid a_structureVersionId)
    {
      using (var reader = DataContext.Current().ExecuteReader("SELECT * FROM " + DataModuleTables.GetTableName(a_structureVersionId) + " WHERE 1=0"))
        return new TableDataElement(a_structureVersionId, ColumnTypes(reader));
    }

    /// <summary>
    /// Makes a new element for a data access, stored when the access saves it.
    /// </summary>
    public static IDataElement CreateDataElement(Guid a_structureVersionId, IDataAccess a_dataAccess)
    {
      return CreateDataElement(a_structureVersionId);
    }

    /// <summary>
    /// The data structure version elements of <paramref name="a_recordSpec"/> are kept in; empty for none.
    /// </summary>
    public static Guid GetVersionId(IRecordSpec a_recordSpec)
    {
      return (a_recordSpec as IStructureRecordSpec)?.StructureVersionId ?? Guid.Empty;
    }

    /// <summary>
    /// The stored elements of the data structure <paramref name="a_recordSpec"/> is kept in, in the order of their ids.
    /// </summary>
    public static IEnumerable<IDataElement> GetDataElements(IRecordSpec a_recordSpec)
    {
      var versionId = GetVersionId(a_recordSpec);
      var elements = new List<IDataElement>();
      using (var reader = DataContext.Current().ExecuteReader("SELECT * FROM " + DataModuleTables.GetTableName(versionId) + " ORDER BY ID"))
      {
        var columns = ColumnTypes(reader);
        while (reader.Read())
        {
          var element = new TableDataElement(versionId, columns);
          for (var i = 0; i < reader.FieldCount; i++)
            element.Set(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i));
          elements.Add(element);
        }
      }
      return elements;
    }

    /// <summary>
    /// Links the stored element with the id to the list (<see cref="TableDataList"/>), at once.
    /// </summary>
    public static void AddById(IDataList a_list, int a_id, IDataAccess a_dataAccess)
    {
      ((TableDataList)a_list).Add(a_id);
    }

    /// <summary>
    /// Unlinks the element with the id from the list; throws when the list holds none.
    /// </summary>
    public static void RemoveById(IDataList a_list, int a_id, IDataAccess a_dataAccess)
    {
      foreach (var element in a_list)
        if (element.Id == a_id)
        {
          a_list.Remove(element);
          return;
        }
      throw new KeyNotFoundException("The list holds no element " + a_id + ".");
    }

    /// <summary>
    /// Links an element to another: the field at the relation path takes the other element's id; a new element so
    /// linked is stored by the next commit in the data context (<see cref="TableDataAccess.Linked"/>).
    /// </summary>
    public static void Link(IDataElement a_element, IDataElement a_linkedElement, string a_relationPath)
    {
      if (!string.IsNullOrEmpty(a_relationPath) && a_linkedElement != null)
      {
        a_element.Set(a_relationPath, a_linkedElement.Id);
        if (a_element is TableDataElement element && element.Id <= 0)
          TableDataAccess.Linked.GetOrCreateValue(DataContext.Current()).Add(element);
      }
    }

    private static IDataElement ReadElement(Guid a_structureVersionId, string a_table, int a_id)
    {
      using (var reader = DataContext.Current().ExecuteReader("SELECT * FROM " + a_table + " WHERE ID=@ID", new ADOParameter("@ID", a_id, DbType.Int32)))
      {
        if (!reader.Read())
          return null;

        var element = new TableDataElement(a_structureVersionId, ColumnTypes(reader));
        for (var i = 0; i < reader.FieldCount; i++)
          element.Set(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i));
        return element;
      }
    }

    private static Dictionary<string, Type> ColumnTypes(IDataReader a_reader)
    {
      var types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
      for (var i = 0; i < a_reader.FieldCount; i++)
        types[a_reader.GetName(i)] = a_reader.GetFieldType(i);
      return types;
    }
  }
}
