/*
 * Buffers saved and deleted elements in two lists and writes them all in Commit, which runs at
 * once from each Save and Delete while AutoCommit is on, else when the caller commits. Commit
 * first takes the new elements linked in the current data context from the shared Linked table,
 * then sets audit fields and updates or inserts each saved element by its id, then deletes the
 * stored ones among the deleted. Refresh empties both lists without writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.DataModule.DataAccess.Impl
{
  /// <summary>
  /// Writes data elements to the tables of their data structures (<see cref="DataModuleTables"/>) through the
  /// default data context: a new element is inserted and gets its id, a stored one is updated, and the audit
  /// fields (MODIFIED_ON, MODIFIED_BY) of a table that has them are set on each write.
  /// The web applications' data access: a new one for every resolve.
  /// </summary>
  [ApplicationServiceExport]
  [PlatformServiceMetadata(PlatformElementType.Web, typeof(IDataAccess))]
  public class TableDataAccess : IDataAccess
  {
    /// <summary>
    /// Elements waiting for the next commit; Save adds an element only once, so saving it twice
    /// writes it once.
    /// </summary>
    private readonly List<TableDataElement> m_saved = new List<TableDataElement>();
    private readonly List<TableDataElement> m_deleted = new List<TableDataElement>();

    /// <summary>
    /// New elements linked to another (<see cref="DmHelper.Link"/>), per data context: its next commit stores them.
    /// </summary>
    internal static readonly ConditionalWeakTable<IDataContext, List<TableDataElement>> Linked = new ConditionalWeakTable<IDataContext, List<TableDataElement>>();

    public bool AutoCommit { get; set; } = true;

    public void Save(IDataElement a_element)
    {
      var element = (TableDataElement)a_element;
      if (!m_saved.Contains(element))
        m_saved.Add(element);
      if (AutoCommit)
        Commit();
    }

    public void Delete(IDataElement a_element)
    {
      m_deleted.Add((TableDataElement)a_element);
      if (AutoCommit)
        Commit();
    }

    public void Commit()
    {
      var context = DataContext.Current();
      // Removing the context's entry means its linked elements are written by this commit only;
      // ones already saved here are not added again.
      if (Linked.TryGetValue(context, out var linked) && Linked.Remove(context))
        m_saved.AddRange(linked.Where(e => !m_saved.Contains(e)));
      foreach (var element in m_saved)
      {
        SetAudit(element);
        // ID is left out of the columns because inserts get it from the database and updates use
        // it in the WHERE clause; e.g. NAME and MODIFIED_ON become @p0 and @p1, giving SET
        // NAME=@p0, MODIFIED_ON=@p1.
        var columns = element.ColumnTypes.Keys.Where(c => !c.Equals(TableDataElement.IdColumn, StringComparison.OrdinalIgnoreCase)).ToList();
        var parameters = columns.Select((c, i) => new ADOParameter("@p" + i, element.Get(c), DbTypeOf(element.ColumnTypes[c]))).ToList();
        // Id is 0 when the ID value is missing or null, so an element read from its table is
        // updated and a new one inserted.
        if (element.Id > 0)
        {
          parameters.Add(new ADOParameter("@ID", element.Id, DbType.Int32));
          context.ExecuteNonQuery("UPDATE " + element.EntityObject + " SET " + string.Join(", ", columns.Select((c, i) => c + "=@p" + i)) + " WHERE ID=@ID", parameters);
        }
        else
        {
          // A table with no column but ID takes DEFAULT VALUES; RETURNING ID yields the new id,
          // which is set on the element so a later save updates it.
          var query = columns.Count == 0
            ? "INSERT INTO " + element.EntityObject + " DEFAULT VALUES RETURNING ID"
            : "INSERT INTO " + element.EntityObject + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ") RETURNING ID";
          element.Set(TableDataElement.IdColumn, Convert.ToInt32(context.ExecuteScalar(query, parameters)));
        }
      }
      // An element with no id has no row, so it is skipped.
      foreach (var element in m_deleted.Where(e => e.Id > 0))
        context.ExecuteNonQuery("DELETE FROM " + element.EntityObject + " WHERE ID=@ID", new ADOParameter("@ID", element.Id, DbType.Int32));
      m_saved.Clear();
      m_deleted.Clear();
    }

    public void Refresh()
    {
      m_saved.Clear();
      m_deleted.Clear();
    }

    private static void SetAudit(TableDataElement a_element)
    {
      // Only audit columns the table has are set; MODIFIED_BY is null when no user info resolves.
      if (a_element.ColumnTypes.ContainsKey(TableDataElement.ModifiedOnColumn))
        a_element.Set(TableDataElement.ModifiedOnColumn, DateTime.Now);
      if (a_element.ColumnTypes.ContainsKey(TableDataElement.ModifiedByColumn))
        a_element.Set(TableDataElement.ModifiedByColumn, ObjectBuilder.GetInstance<IUserInfo>()?.ID?.ToString());
    }

    private static DbType DbTypeOf(Type a_type)
    {
      if (a_type == typeof(int)) return DbType.Int32;
      if (a_type == typeof(long)) return DbType.Int64;
      if (a_type == typeof(short)) return DbType.Int16;
      if (a_type == typeof(decimal)) return DbType.Decimal;
      if (a_type == typeof(double)) return DbType.Double;
      if (a_type == typeof(bool)) return DbType.Boolean;
      if (a_type == typeof(DateTime)) return DbType.DateTime;
      if (a_type == typeof(Guid)) return DbType.Guid;
      if (a_type == typeof(byte[])) return DbType.Binary;
      // Every type not listed above, string among them, goes as String.
      return DbType.String;
    }
  }
}
