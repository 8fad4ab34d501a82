/*
 * An Entity Framework command interceptor that times each SQL command and appends one line per
 * command to the request log. Each Executing hook starts a stopwatch keyed by the command object
 * in a static dictionary that all instances share. The matching Executed hook removes that
 * stopwatch, stops it and writes a success message or an exception message. A command that has no
 * stored stopwatch is not logged.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Diagnostics;
using RentaRel.Framework.Mvc.Helpers;

namespace RentaRel.BusinessPlatform.Web.WebLogger;

class RequestLoggerCommandInterceptor : IDbCommandInterceptor
{
    /// <summary>
    /// Keyed by command object identity across all threads and requests, so every entry has to be
    /// removed by the matching Executed hook.
    /// </summary>
    private static readonly ConcurrentDictionary<DbCommand, Stopwatch> CommandsInfo = new();

    public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
    {
        CommandExecuting(command);
    }

    public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext)
    {
        CommandExecuted(command, interceptionContext);
    }

    public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
    {
        CommandExecuting(command);
    }

    public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
    {
        CommandExecuted(command, interceptionContext);
    }

    public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
    {
        CommandExecuting(command);
    }

    public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext)
    {
        CommandExecuted(command, interceptionContext);
    }

    private void CommandExecuting(DbCommand command)
    {
        // TryAdd keeps an existing entry, so a command object that is already being timed keeps
        // its first stopwatch.
        CommandsInfo.TryAdd(command, Stopwatch.StartNew());
    }

    private void CommandExecuted<TResult>(DbCommand command, DbCommandInterceptionContext<TResult> interceptionContext)
    {
        if (!CommandsInfo.TryRemove(command, out var stopwatch))
            return;

        stopwatch.Stop();
        // A non-null exception on the context selects the failure message format, even if the call
        // returned.
        var messageFormat = interceptionContext.Exception != null
            ? Resources.Lang.Web.PolecenieSqlZakoczoneWyjatkiem
            : Resources.Lang.Web.PolecenieSqlWykonano;

        // The two formats take their arguments in different orders: command text, milliseconds and
        // exception on failure, but milliseconds and then command text on success.
        LoggerHelper.RequestLogs.AppendLine(interceptionContext.Exception != null
            ? string.Format(messageFormat, command.CommandText, stopwatch.ElapsedMilliseconds, interceptionContext.Exception)
            : string.Format(messageFormat, stopwatch.ElapsedMilliseconds, command.CommandText));
    }
}
