using System.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Reading a whole result into a table on a data context.
  /// </summary>
  public static class DataContextLoadExtensions
  {
    /// <summary>
    /// Runs the command's text with its parameters on the context's connection and reads the result into a table.
    /// </summary>
    public static DataTable LoadDataTable(this IDataContext a_context, IDbCommand a_command)
    {
      var command = a_context.GetCommand();
      command.CommandText = a_command.CommandText;
      foreach (IDataParameter source in a_command.Parameters)
      {
        var parameter = command.CreateParameter();
        parameter.ParameterName = source.ParameterName;
        parameter.Value = source.Value;
        command.Parameters.Add(parameter);
      }
      var table = new DataTable();
      using (var reader = command.ExecuteReader())
        table.Load(reader);
      return table;
    }
  }
}
