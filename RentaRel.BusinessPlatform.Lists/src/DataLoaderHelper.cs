using System;
using System.Data;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Lists {
  /// <summary>
  /// What list data loading does around its SQL.
  /// </summary>
  public static class DataLoaderHelper {
    /// <summary>
    /// Logs a failed list query with its text.
    /// </summary>
    public static void LogSqlException(Exception a_exception, IDbCommand a_command) {
      Logger.LogError("Lists", "List query failed: {0}", a_exception, a_command.CommandText);
    }
  }
}
