using System;
using System.Collections.Generic;
using System.Data;
using RentaRel.archITekt.Core.Data;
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
      var query = "SELECT * FROM " + DataModuleTables.GetTableName(a_structureVersionId) + " WHERE ID=@ID";
      using (var reader = DataContext.Current().ExecuteReader(query, new ADOParameter("@ID", a_id, DbType.Int32)))
      {
        if (!reader.Read())
          return null;

        var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (var i = 0; i < reader.FieldCount; i++)
          values[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
        return new DataElement(values);
      }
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
      return new DataElement(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A data element read from its table: a field's path names its column, the dots of nested fields written as
    /// underscores.
    /// </summary>
    private sealed class DataElement : IDataElement
    {
      private readonly Dictionary<string, object> m_values;

      public DataElement(Dictionary<string, object> a_values)
      {
        m_values = a_values;
      }

      public object Get(string a_path)
      {
        object value;
        return m_values.TryGetValue(a_path.Replace('.', '_'), out value) ? value : null;
      }
    }
  }
}
