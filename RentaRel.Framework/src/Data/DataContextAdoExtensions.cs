/*
 * Extension methods that run ADO.NET commands on the connection an IDataContext gives. Overloads
 * taking command text build a command through GetCommand and pass it to the overloads taking a
 * command. Those overloads open the connection if needed, add the ADOParameters and execute the
 * command. Overloads taking IEnumerable copy the parameters to an array and forward. The generic
 * scalar overloads convert through ConvertScalar.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace RentaRel.Framework.Data.ADO
{
  /// <summary>
  /// Running plain ADO.NET commands on a data context's connection, within its open transaction.
  /// </summary>
  public static class DataContextAdoExtensions
  {
    /// <summary>
    /// Creates a command on the context's connection, enlisted in its open transaction.
    /// </summary>
    public static IDbCommand GetCommand(this IDataContext a_context)
    {
      var connection = a_context.GetConnection();
      // The connection is opened only when it is not already Open, so a connection the context
      // opened earlier, with its transaction, is reused.
      if (connection.State != ConnectionState.Open)
        connection.Open();

      var command = connection.CreateCommand();
      // The transaction is null when the context is not an IConnectionDataContext, so no
      // transaction is set on the command.
      command.Transaction = (a_context as IConnectionDataContext)?.Transaction;
      return command;
    }

    public static int ExecuteNonQuery(this IDataContext a_context, string a_commandText, params ADOParameter[] a_parameters) =>
      a_context.ExecuteNonQuery(CreateCommand(a_context, a_commandText), a_parameters);

    /// <summary>
    /// The command runs on the connection it carries, which Prepare opens first if it is closed.
    /// </summary>
    public static int ExecuteNonQuery(this IDataContext a_context, IDbCommand a_command, params ADOParameter[] a_parameters) =>
      Prepare(a_command, a_parameters).ExecuteNonQuery();

    public static IDataReader ExecuteReader(this IDataContext a_context, string a_commandText, params ADOParameter[] a_parameters) =>
      a_context.ExecuteReader(CreateCommand(a_context, a_commandText), a_parameters);

    /// <summary>
    /// The reader is returned open, and the caller owns it and must dispose it.
    /// </summary>
    public static IDataReader ExecuteReader(this IDataContext a_context, IDbCommand a_command, params ADOParameter[] a_parameters) =>
      Prepare(a_command, a_parameters).ExecuteReader();

    /// <summary>
    /// Runs a command and gives its scalar; <see langword="null"/> for an empty or database-null result.
    /// </summary>
    public static object ExecuteScalar(this IDataContext a_context, string a_commandText, params ADOParameter[] a_parameters) =>
      a_context.ExecuteScalar(CreateCommand(a_context, a_commandText), a_parameters);

    public static object ExecuteScalar(this IDataContext a_context, IDbCommand a_command, params ADOParameter[] a_parameters)
    {
      var value = Prepare(a_command, a_parameters).ExecuteScalar();
      // ExecuteScalar gives null when there is no row, and DBNull when the first column is a
      // database null. Both come back as null.
      return value is DBNull ? null : value;
    }

    /// <summary>
    /// Runs a command and gives its scalar converted to <typeparamref name="T"/> (the default when the result is empty).
    /// </summary>
    public static T ExecuteScalar<T>(this IDataContext a_context, string a_commandText, params ADOParameter[] a_parameters) =>
      ConvertScalar<T>(a_context.ExecuteScalar(a_commandText, a_parameters));

    public static T ExecuteScalar<T>(this IDataContext a_context, IDbCommand a_command, params ADOParameter[] a_parameters) =>
      ConvertScalar<T>(a_context.ExecuteScalar(a_command, a_parameters));

    /// <summary>
    /// Calling ToArray on a null sequence throws ArgumentNullException. The params overloads, by
    /// contrast, treat a null array as empty.
    /// </summary>
    public static int ExecuteNonQuery(this IDataContext a_context, string a_commandText, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteNonQuery(a_commandText, a_parameters.ToArray());

    public static int ExecuteNonQuery(this IDataContext a_context, IDbCommand a_command, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteNonQuery(a_command, a_parameters.ToArray());

    public static IDataReader ExecuteReader(this IDataContext a_context, string a_commandText, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteReader(a_commandText, a_parameters.ToArray());

    public static IDataReader ExecuteReader(this IDataContext a_context, IDbCommand a_command, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteReader(a_command, a_parameters.ToArray());

    public static object ExecuteScalar(this IDataContext a_context, string a_commandText, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteScalar(a_commandText, a_parameters.ToArray());

    public static object ExecuteScalar(this IDataContext a_context, IDbCommand a_command, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteScalar(a_command, a_parameters.ToArray());

    public static T ExecuteScalar<T>(this IDataContext a_context, string a_commandText, IEnumerable<ADOParameter> a_parameters) =>
      a_context.ExecuteScalar<T>(a_commandText, a_parameters.ToArray());

    /// <summary>
    /// Commits the context's open transaction, if any.
    /// </summary>
    public static void SubmitChanges(this IDataContext a_context)
    {
      // When there is no ActiveTransaction, nothing is committed and no error is raised.
      a_context.ActiveTransaction?.Commit();
    }

    /// <summary>
    /// Gets a context as the type it is (e.g. <see cref="IConnectionDataContext"/>).
    /// </summary>
    public static T Cast<T>(this IDataContext a_context) where T : class, IDataContext
    {
      // This is a direct cast, so a context of any other type throws InvalidCastException instead
      // of returning null.
      return (T)a_context;
    }

    private static IDbCommand CreateCommand(IDataContext a_context, string a_commandText)
    {
      var command = a_context.GetCommand();
      command.CommandText = a_commandText;
      return command;
    }

    private static IDbCommand Prepare(IDbCommand a_command, ADOParameter[] a_parameters)
    {
      // A command built by the caller may come with a closed connection. A command with no
      // connection is passed on unchanged.
      if (a_command.Connection != null && a_command.Connection.State != ConnectionState.Open)
        a_command.Connection.Open();

      // A null parameter array, such as an explicit null passed for params, is treated as an empty
      // one.
      foreach (var parameter in a_parameters ?? new ADOParameter[0])
        parameter.AddTo(a_command);
      return a_command;
    }

    private static T ConvertScalar<T>(object a_value)
    {
      // Null and DBNull give default(T): 0 for int, and null for int? or string.
      if (a_value == null || a_value is DBNull)
        return default(T);

      // Nullable<T> is unwrapped to give ChangeType a concrete target. For T = int? and an Int64
      // value of 7, the type is Int32, the result is a boxed 7, and it casts to int? 7.
      var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
      // Convert.ChangeType cannot turn a number into an enum, so enums go through Enum.ToObject.
      // The value 2 becomes the member whose value is 2.
      return (T)(type.IsEnum ? Enum.ToObject(type, a_value) : Convert.ChangeType(a_value, type));
    }
  }
}
