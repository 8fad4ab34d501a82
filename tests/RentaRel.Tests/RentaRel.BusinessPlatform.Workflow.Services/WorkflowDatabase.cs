/*
 * Gives tests a direct PostgreSQL connection to the business database. The workflow schema script
 * runs at most once per static lifetime, and the flag is set only after success. Execute and
 * Scalar each open a fresh connection, bind values by position as @p0, @p1 and so on, and run one
 * command. The same connection string backs the data contexts made by NpgsqlDataContextFactory,
 * and ThreadUserManager keeps a user per thread with a fallback ID of "-1".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Npgsql;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.Tests.RentaRelBusinessPlatformWorkflow
{
  /// <summary>
  /// The business database on PostgreSQL with the workflow schema (RentaRel.BusinessPlatform.Workflow.Services' sql/workflow.sql) loaded.
  /// </summary>
  internal static class WorkflowDatabase
  {
    public const string ConnectionString = "Host=127.0.0.1;Port=5432;Database=rentarel;Username=rentarel;Password=rentarel";

    /// <summary>
    /// Set only after the script ran without throwing, so a failed load is attempted again on the
    /// next call.
    /// </summary>
    private static bool Sm_loaded;

    public static void EnsureSchema()
    {
      if (Sm_loaded)
        return;

      // The whole script goes in as a single command with no parameters.
      Execute(File.ReadAllText(SchemaPath()));
      Sm_loaded = true;
    }

    /// <summary>
    /// Returns the affected-row count that ExecuteNonQuery reports.
    /// </summary>
    public static int Execute(string a_sql, params object[] a_values)
    {
      using (var connection = new NpgsqlConnection(ConnectionString))
      using (var command = Prepare(connection, a_sql, a_values))
        return command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row, or null when there is none. Tests compare it with
    /// boxed values, so the column type decides the match: COUNT(*) comes back as long, hence 2L.
    /// </summary>
    public static object Scalar(string a_sql, params object[] a_values)
    {
      using (var connection = new NpgsqlConnection(ConnectionString))
      using (var command = Prepare(connection, a_sql, a_values))
        return command.ExecuteScalar();
    }

    private static NpgsqlCommand Prepare(NpgsqlConnection a_connection, string a_sql, object[] a_values)
    {
      a_connection.Open();
      var command = new NpgsqlCommand(a_sql, a_connection);
      // Value i is bound under the name p{i}, so SQL refers to the third value as @p2.
      for (var i = 0; i < a_values.Length; i++)
        command.Parameters.AddWithValue("p" + i, a_values[i]);
      return command;
    }

    /// <summary>
    /// CallerFilePath supplies this source file's path, so the script is located relative to the
    /// source tree: three folders up, then into the services project's sql folder.
    /// </summary>
    private static string SchemaPath([CallerFilePath] string a_thisFile = null) =>
      Path.Combine(Path.GetDirectoryName(a_thisFile), "..", "..", "..", "RentaRel.BusinessPlatform.Workflow.Services", "sql", "workflow.sql");
  }

  /// <summary>
  /// Creates data contexts on the business database (what the host's configuration gives: CONNECT_STRING with the
  /// Npgsql provider).
  /// </summary>
  internal sealed class NpgsqlDataContextFactory : IDataContextFactory
  {
    public IDataContext CreateDataContext()
    {
      // Each context opens its connections through the lambda with the shared connection string,
      // under the name CONNECT_STRING.
      return new ADODataContext("CONNECT_STRING", () => new NpgsqlConnection(WorkflowDatabase.ConnectionString));
    }
  }

  /// <summary>
  /// Keeps the user established for the current thread.
  /// </summary>
  internal sealed class ThreadUserManager : IUserManager
  {
    /// <summary>
    /// ThreadStatic gives each thread its own user, which starts out null.
    /// </summary>
    [ThreadStatic]
    private static IUserInfo Sm_user;

    /// <summary>
    /// With no user established on this thread, every call returns a new UserInfo with ID "-1".
    /// </summary>
    public IUserInfo GetCurrentUserInfo() => Sm_user ?? new UserInfo { ID = "-1" };

    public void EstablishUserInfo(IUserInfo a_userInfo) => Sm_user = a_userInfo;
  }
}
