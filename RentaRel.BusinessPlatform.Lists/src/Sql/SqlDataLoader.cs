/*
 * Builds and runs the SQL that reads one page of a list's records. LoadData wraps the list's Sql
 * as a subquery and turns Restricts into a WHERE clause through Condition, which hands each value
 * to Parameter as a command parameter. It then counts the matching rows and runs the same command
 * again with ORDER BY and, when paging, LIMIT and OFFSET.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists.QueryAbstraction;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.Lists.Sql {
  /// <summary>
  /// Loads a list's records with the list's SQL on the list data context, narrowed by the filters' conditions,
  /// sorted and read one page at a time.
  /// </summary>
  [Serializable]
  public class SqlDataLoader : IDataLoader, IFilterParent {
    /// <summary>
    /// The data context lists read their records on.
    /// </summary>
    public const string LIST_CONTEXT_NAME = "LIST_CONTEXT_NAME";

    public string Sql { get; set; }

    public string PrimaryKey { get; set; }

    public bool Paging { get; set; }

    public bool UseDistinct { get; set; }

    public object ParentId { get; set; }

    public object ParentVersionId { get; set; }

    /// <summary>
    /// Gets or sets the conditions the filters prepared for the next load.
    /// </summary>
    public List<Restrict> Restricts { get; set; } = new List<Restrict>();

    /// <summary>
    /// Reads the page (counted from 1) of the records that meet the conditions, in the given order; the
    /// count of all such records comes out. Without paging every record is read.
    /// </summary>
    public DataTable LoadData(int a_page, int a_pageSize, SortDef a_sort, out int a_itemsCount) {
      var context = DataContext.Current(LIST_CONTEXT_NAME);
      var command = context.GetCommand();
      // Condition runs before either query and adds its parameters to this command; the count and
      // the read share the command and its parameters, which is why both texts can name them.
      var where = string.Join(" AND ", (Restricts ?? new List<Restrict>()).Select(r => Condition(r, command)));
      var source = "SELECT " + (UseDistinct ? "DISTINCT " : "") + "* FROM (" + Sql + ") list_source" + (where.Length > 0 ? " WHERE " + where : "");

      command.CommandText = "SELECT COUNT(*) FROM (" + source + ") list_count";
      // The count ignores sorting and paging: with 45 matching rows it is 45 whichever page is
      // read.
      a_itemsCount = Convert.ToInt32(command.ExecuteScalar());

      var orders = (a_sort?.Values ?? new List<Order>()).Select(o => Quote(o.Field) + (o.Direction == SortDirection.Descending ? " DESC" : " ASC")).ToList();
      // With no sort given, the primary key orders the rows so pages come in a repeatable order;
      // with neither, no ORDER BY is added.
      if (orders.Count == 0 && !string.IsNullOrEmpty(PrimaryKey))
        orders.Add(Quote(PrimaryKey));
      command.CommandText = source + (orders.Count > 0 ? " ORDER BY " + string.Join(", ", orders) : "");
      // Page 3 with 20 per page gives LIMIT 20 OFFSET 40; page 0 or below reads as page 1.
      if (Paging && a_pageSize > 0)
        command.CommandText += " LIMIT " + a_pageSize + " OFFSET " + Math.Max(0, a_page - 1) * a_pageSize;

      var table = new DataTable();
      using (var reader = command.ExecuteReader())
        table.Load(reader);
      return table;
    }

    /// <summary>
    /// Wraps the name in double quotes and doubles any inner quote, so a"b becomes "a""b".
    /// </summary>
    private static string Quote(string a_column) {
      return "\"" + a_column.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Joined conditions become a bracketed group joined by OR or AND; operators without a case of
    /// their own, EQ, EQUALS and AreEqual among them, compare with =.
    /// </summary>
    private static string Condition(Restrict a_restrict, IDbCommand a_command) {
      if (a_restrict is ComplexRestrict complex)
        return "(" + string.Join(complex.Relation == ComplexRestrict.OP_REL.OR ? " OR " : " AND ", complex.Restricts.Select(r => Condition(r, a_command))) + ")";

      var column = Quote(a_restrict.Subject.Name);
      switch (a_restrict.Operator) {
        case Restrict.OP.IS_NULL:
          return column + " IS NULL";
        case Restrict.OP.IS_NOT_NULL:
          return column + " IS NOT NULL";
        case Restrict.OP.LIKE:
        case Restrict.OP.SQL_LIKE:
          // The column is cast to text so LIKE also works on numbers and dates; no wildcards are
          // added, so the value must hold them.
          return "CAST(" + column + " AS VARCHAR) LIKE " + Parameter(a_command, a_restrict.Value);
        case Restrict.OP.NOT_LIKE:
          return "CAST(" + column + " AS VARCHAR) NOT LIKE " + Parameter(a_command, a_restrict.Value);
        case Restrict.OP.NOT_EQUALS:
          return column + " <> " + Parameter(a_command, a_restrict.Value);
        case Restrict.OP.AreLowerThan:
          return column + " < " + Parameter(a_command, a_restrict.Value);
        case Restrict.OP.AreLowerThanOrEqual:
          return column + " <= " + Parameter(a_command, a_restrict.Value);
        case Restrict.OP.AreGreaterThanOrEqual:
          return column + " >= " + Parameter(a_command, a_restrict.Value);
        case Restrict.OP.IN:
          var values = ((System.Collections.IEnumerable)a_restrict.Value).Cast<object>().Select(v => Parameter(a_command, v)).ToList();
          // An empty IN list gives 1=0, which matches no row, because IN () is not valid SQL.
          return values.Count == 0 ? "1=0" : column + " IN (" + string.Join(", ", values) + ")";
        default:
          return column + " = " + Parameter(a_command, a_restrict.Value);
      }
    }

    private static string Parameter(IDbCommand a_command, object a_value) {
      var parameter = a_command.CreateParameter();
      // Names follow the count of parameters already on the command, as @p0, @p1 and so on; a null
      // value is sent as DBNull.
      parameter.ParameterName = "@p" + a_command.Parameters.Count;
      parameter.Value = a_value ?? DBNull.Value;
      a_command.Parameters.Add(parameter);
      return parameter.ParameterName;
    }
  }
}
