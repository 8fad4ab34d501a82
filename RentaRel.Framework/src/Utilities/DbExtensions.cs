/*
 * Extension methods that build a provider-specific connection from configuration and fill a
 * DbCommand whose text uses {0}, {1}… format items for its values. The static constructor binds
 * three non-public framework members to delegates once. Prepare uses them to get the connection's
 * provider factory, and from it a command builder that supplies each parameter's name and
 * placeholder. CreateCommand runs Prepare on a new command, so a command needs its connection set
 * before values can be bound.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Globalization;
using System.Reflection;


namespace RentaRel.Framework.Utilities
{
  public static class DbExtensions
  {
    /// <summary>
    /// Open-instance delegates: the object passed first becomes the instance the non-public member
    /// runs on, so later calls are direct invokes with no reflection lookup.
    /// </summary>
    private static readonly Func<DbConnection, DbProviderFactory> Sm_getDbProviderFactory;
    private static readonly Func<DbCommandBuilder, Int32, String> Sm_getParameterName;
    private static readonly Func<DbCommandBuilder, Int32, String> Sm_getParameterPlaceholder;

    /// <summary>
    /// Static constructor
    /// </summary>
    static DbExtensions()
    {
      // If a lookup finds no member, the null result makes this static constructor throw, and
      // every later use of DbExtensions fails with a TypeInitializationException.
      Sm_getDbProviderFactory = (Func<DbConnection, DbProviderFactory>)Delegate.CreateDelegate(
        typeof(Func<DbConnection, DbProviderFactory>),
        typeof(DbConnection)
          .GetProperty("DbProviderFactory", BindingFlags.Instance | BindingFlags.NonPublic)
          .GetGetMethod(true));

      Sm_getParameterName = (Func<DbCommandBuilder, Int32, String>)Delegate.CreateDelegate(
        typeof(Func<DbCommandBuilder, Int32, String>),
        typeof(DbCommandBuilder)
          .GetMethod("GetParameterName", BindingFlags.Instance | BindingFlags.NonPublic, Type.DefaultBinder, new[] { typeof(Int32) }, null));

      Sm_getParameterPlaceholder = (Func<DbCommandBuilder, Int32, String>)Delegate.CreateDelegate(
        typeof(Func<DbCommandBuilder, Int32, String>),
        typeof(DbCommandBuilder)
          .GetMethod("GetParameterPlaceholder", BindingFlags.Instance | BindingFlags.NonPublic, Type.DefaultBinder, new[] { typeof(Int32) }, null));
    }

    /// <summary>
    /// Creates the connection from the given <see cref="ConnectionStringSettings"/>
    /// </summary>
    /// <param name="connectionSettings">Connection string settings</param>
    public static DbConnection CreateConnection(this ConnectionStringSettings connectionSettings)
    {
      if (connectionSettings == null) throw new ArgumentNullException("connectionSettings");

      // The provider is resolved from the invariant name in ProviderName. The returned connection
      // is not opened.
      var connection = DbProviderFactories.GetFactory(connectionSettings.ProviderName).CreateConnection();
      connection.ConnectionString = connectionSettings.ConnectionString;
      return connection;
    }

    /// <summary>
    /// Creates a new <see cref="DbCommand"/> and initializes it with the given parameters
    /// </summary>
    /// <param name="connection">Data base connection</param>
    /// <param name="commandText">SQL command text</param>
    /// <param name="parameters">List of parameters</param>
    /// <returns>Prepared <see cref="DbCommand"/></returns>
    public static DbCommand CreateCommand(this DbConnection connection, String commandText, params Object[] parameters)
    {
      if (connection == null) throw new ArgumentNullException("connection");

      var command = connection.CreateCommand();
      return command.Prepare(commandText, parameters);
    }

    /// <summary>
    /// Prepares the given <see cref="DbCommand"/> with the specified <see cref="DbParameter"/>
    /// </summary>
    public static DbCommand Prepare(this DbCommand command, String commandText, params Object[] parameters)
    {
      if (command == null) throw new ArgumentNullException("command");
      if (commandText == null) throw new ArgumentNullException("commandText");

      // Old parameters are always removed, so a reused command carries only the values passed now.
      command.Parameters.Clear();

      // With no values, the text is used as given and never passes through String.Format, so
      // literal braces need no escaping in this case.
      if (parameters == null || parameters.Length == 0)
      {
        command.CommandText = commandText;
        return command;
      }

      // command.Connection must be set, because the provider factory, and with it the naming
      // rules, comes from the connection.
      var commandBuilder = Sm_getDbProviderFactory(command.Connection).CreateCommandBuilder();

      var argsPlaceholder = new Object[parameters.Length];
      for (var i = 0; i < argsPlaceholder.Length; i++)
      {
        var parameter = command.CreateParameter();
        // Name and placeholder for index i come from the same builder, so the i-th parameter and
        // the {i} format item refer to the same value. Null values are stored as DBNull.Value.
        parameter.ParameterName = Sm_getParameterName(commandBuilder, i);
        parameter.Value = parameters[i] ?? DBNull.Value;
        command.Parameters.Add(parameter);

        argsPlaceholder[i] = Sm_getParameterPlaceholder(commandBuilder, i);
      }

      // Each {i} in commandText becomes the i-th placeholder. Because the text goes through
      // String.Format, literal braces must be doubled, and a {n} with n ≥ parameters.Length throws
      // FormatException.
      command.CommandText = String.Format(CultureInfo.InvariantCulture, commandText, argsPlaceholder);

      return command;
    }
  }
}
