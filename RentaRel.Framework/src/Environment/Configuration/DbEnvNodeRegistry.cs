/*
 * Stores and reads one row per named node in a database table, as the IEnvNodeRegistry that
 * EnvNode polls. Each public call opens its own connection and command through ExecuteCommand. It
 * builds SQL by appending TableNameForNodes to fixed column lists and hands the values to
 * DbExtensions.Prepare in placeholder order. Reads map a row back through FillNodeData, turning
 * database nulls into empty strings or null dates, and writes turn null strings into empty
 * strings. Failures are logged with the command text and rethrown.
 */
namespace RentaRel.Framework.Environment.Configuration {

using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using RentaRel.Framework.Utilities;

public class DbEnvNodeRegistry : IEnvNodeRegistry {

    #region fields

    /// <summary>
    /// The name is concatenated into every statement, so a change affects the next call; it must
    /// name a table with the N_* columns used below.
    /// </summary>
    public string TableNameForNodes = "NODES";

    private readonly ConnectionStringSettings _connectionString;
    private readonly BootstrappingLogger _logger;

    #endregion fields

    #region constructors

    public DbEnvNodeRegistry(ConnectionStringSettings a_connString, BootstrappingLogger a_logger) {
        _connectionString = a_connString;
        _logger = a_logger;
    }

    #endregion constructors

    #region functions

    ///<summary>Returns null if not found.</summary>
    public EnvNode.NodeData GetNodeData(string a_nodeName) {
        return ExecuteCommand(a_cmd => {
            DbExtensions.Prepare(a_cmd, "SELECT * FROM " + TableNameForNodes + " WHERE N_NAME={0}", new object[] { a_nodeName });
            // Only the first matching row is read; if several rows share the name, the others are
            // ignored without error.
            using (var reader = a_cmd.ExecuteReader(CommandBehavior.SingleRow))
                return reader.Read() ? FillNodeData(reader) : null;
        });
    }

    public void InsertNodeData(string a_nodeName, EnvNode.NodeData a_nodeData) {
        ExecuteCommand(a_cmd => {
            // N_COMMAND_INPUT is not written here, so a new row gets whatever the table supplies
            // for it. The array order must follow the column list, with the node name at {7}.
            DbExtensions.Prepare(a_cmd, "INSERT INTO " + TableNameForNodes + " (N_STATUS, N_STATUS_DT, N_IP, N_HOSTNAME, N_PID, N_START_DT, N_PASSIVE_URI, N_NAME, N_DIR_PATH, N_COMMENT)"
                                      + " VALUES ({0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})",
                                 new object[] {
                                     a_nodeData.Status ?? "",
                                     a_nodeData.StatusDate,
                                     a_nodeData.IP ?? "",
                                     a_nodeData.HostName ?? "",
                                     a_nodeData.PID ?? "",
                                     a_nodeData.StartDate,
                                     a_nodeData.PassiveUri ?? "",
                                     a_nodeName,
                                     a_nodeData.DirPath ?? "",
                                     a_nodeData.Comment ?? ""
                                 });
            return a_cmd.ExecuteNonQuery();
        });
    }

    public void UpdateNodeData(string a_nodeName, EnvNode.NodeData a_nodeData, bool a_clearCommand) {
        // Both dates are re-tagged as Unspecified kind before writing, and the clock value is
        // unchanged (12:00 UTC stays 12:00). The caller's object is modified.
        if (a_nodeData.StatusDate.HasValue)
            a_nodeData.StatusDate = DateTime.SpecifyKind(a_nodeData.StatusDate.Value, DateTimeKind.Unspecified);
        if (a_nodeData.StartDate.HasValue)
            a_nodeData.StartDate = DateTime.SpecifyKind(a_nodeData.StartDate.Value, DateTimeKind.Unspecified);
        ExecuteCommand(a_cmd => {
            // When a_clearCommand is true the same statement resets the command column to an empty
            // string, which is how TalkToRegistry acknowledges a command a handler accepted. The
            // order differs from the insert: comment at {7}, directory at {8}, name at {9}.
            DbExtensions.Prepare(a_cmd, "UPDATE " + TableNameForNodes + " SET N_STATUS={0}, N_STATUS_DT={1}, N_IP={2}, N_HOSTNAME={3}, N_PID={4}, N_START_DT={5}, N_PASSIVE_URI={6}, N_COMMENT={7}, N_DIR_PATH={8}"
                                      + (a_clearCommand ? ", N_COMMAND_INPUT=''" : "") + " WHERE N_NAME={9}",
                                 new object[] {
                                     a_nodeData.Status ?? "",
                                     a_nodeData.StatusDate,
                                     a_nodeData.IP ?? "",
                                     a_nodeData.HostName ?? "",
                                     a_nodeData.PID ?? "",
                                     a_nodeData.StartDate,
                                     a_nodeData.PassiveUri ?? "",
                                     a_nodeData.Comment ?? "",
                                     a_nodeData.DirPath ?? "",
                                     a_nodeName
                                 });
            return a_cmd.ExecuteNonQuery();
        });
    }

    #endregion functions

    #region privates

    /// <summary>
    /// DBNull cast with 'as string' yields null, so every string column ends up as an empty string
    /// when unset. The dates go through ReadDbValue, which turns DBNull into a null DateTime?.
    /// </summary>
    private static EnvNode.NodeData FillNodeData(IDataRecord a_dataRecord) {
        return new EnvNode.NodeData {
            IP = a_dataRecord["N_IP"] as string ?? "",
            HostName = a_dataRecord["N_HOSTNAME"] as string ?? "",
            PID = a_dataRecord["N_PID"] as string ?? "",
            StartDate = ReadDbValue<DateTime?>(a_dataRecord["N_START_DT"]),
            Status = a_dataRecord["N_STATUS"] as string ?? "",
            StatusDate = ReadDbValue<DateTime?>(a_dataRecord["N_STATUS_DT"]),
            PassiveUri = a_dataRecord["N_PASSIVE_URI"] as string ?? "",
            DirPath = a_dataRecord["N_DIR_PATH"] as string ?? "",
            Comment = a_dataRecord["N_COMMENT"] as string ?? "",
            Command = a_dataRecord["N_COMMAND_INPUT"] as string ?? "",
        };
    }

    /// <summary>
    /// cmd is declared outside the using so the catch can log its CommandText. It stays null when
    /// the connection fails to open, and then only the exception is logged. The rethrow means
    /// callers still see the failure.
    /// </summary>
    private T ExecuteCommand<T>(Func<DbCommand, T> a_func) {
        DbCommand cmd = null;
        try {
            using (var con = _connectionString.CreateConnection()) {
                con.Open();
                using (cmd = con.CreateCommand())
                    return a_func(cmd);
            }
        }
        catch (Exception e) {
            _logger.Log(LogEventArgs.SeverityEn.ERROR, "Exception occured while retrieving or updating node data: " + (cmd == null ? null : cmd.CommandText + "\r\n") + e);
            throw;
        }
    }

    /// <summary>
    /// Any value other than DBNull must unbox to T, for example a DateTime column read as
    /// DateTime?.
    /// </summary>
    private static T ReadDbValue<T>(object a_o) { return a_o == DBNull.Value ? default(T) : (T)a_o; }

    #endregion privates

}

}
