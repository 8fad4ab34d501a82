// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.WorkflowStateMachine.Runtime.Variables;
using RentaRel.WorkflowStateMachine.Runtime.Variables.Keys;

namespace RentaRel.WorkflowStateMachine.Impl.Persistence
{
  /// <summary>
  /// Writes an instance's variables as text and reads them back, by full key written as text.
  /// </summary>
  public interface IStateDataSerializer
  {
    string Serialize(IDictionary<string, object> a_data);

    IDictionary<string, object> Deserialize(string a_data);
  }

  /// <summary>
  /// Writes the variables binary-serialized, as base64 text.
  /// </summary>
  public class DefaultStateDataSerializer : IStateDataSerializer
  {
    public string Serialize(IDictionary<string, object> a_data)
    {
      using (var stream = new MemoryStream())
      {
        new BinaryFormatter().Serialize(stream, new Dictionary<string, object>(a_data ?? new Dictionary<string, object>()));
        return Convert.ToBase64String(stream.ToArray());
      }
    }

    public IDictionary<string, object> Deserialize(string a_data)
    {
      if (string.IsNullOrEmpty(a_data))
        return new Dictionary<string, object>();

      using (var stream = new MemoryStream(Convert.FromBase64String(a_data)))
        return (Dictionary<string, object>)new BinaryFormatter().Deserialize(stream);
    }
  }

  /// <summary>
  /// A parameter of a persistence command (named without a prefix, as the columns it writes).
  /// </summary>
  public class ADOPersistenceParameter : ADOParameter
  {
    public ADOPersistenceParameter(string a_name, object a_value, DbType a_dbType) : base(a_name, a_value, a_dbType)
    {
    }
  }

  /// <summary>
  /// Keeps an instance's state in WORKFLOW_INSTANCE and its status and ticket stamp in WORKFLOW_MONITOR, written on
  /// each change of state within the step's transaction. Subclasses add columns of their own.
  /// </summary>
  public class PersistenceService : IPersistenceService, IEventSubscriber
  {
    private readonly IWorkflow m_workflow;
    private readonly IStateDataSerializer m_dataSerializer;

    public PersistenceService(IWorkflow a_workflow, Guid a_instanceId, IStateDataSerializer a_dataSerializer)
    {
      m_workflow = a_workflow;
      InstanceId = a_instanceId;
      m_dataSerializer = a_dataSerializer;
    }

    public Guid InstanceId { get; }

    /// <summary>
    /// Gets the context the persistence works in.
    /// </summary>
    protected IDataContext PersistenceDataContext => DataContext.Current("WORKFLOW_PERSISTENCE");

    /// <summary>
    /// Gets the variables kept in columns of their own rather than in the serialized data.
    /// </summary>
    protected virtual IEnumerable<FullKey> NotSerializedData => Enumerable.Empty<FullKey>();

    /// <summary>
    /// Gets the columns of WORKFLOW_INSTANCE read back for <see cref="LoadData"/>.
    /// </summary>
    protected virtual IEnumerable<string> AdditionalColumns => Enumerable.Empty<string>();

    /// <summary>
    /// Gets the values of the columns of their own, written with the state.
    /// </summary>
    protected virtual IEnumerable<ADOPersistenceParameter> SaveData(IReadOnlyDictionary<FullKey, object> a_data) => Enumerable.Empty<ADOPersistenceParameter>();

    /// <summary>
    /// Turns the values of the additional columns back into variables (by full key written as text).
    /// </summary>
    protected virtual IEnumerable<KeyValuePair<string, object>> LoadData(IDictionary<string, object> a_data) => Enumerable.Empty<KeyValuePair<string, object>>();

    public virtual void Subscribe(IStateMachine a_machine)
    {
      a_machine.StateChanged += (s, e) => SaveState(e.CurrentState);
    }

    public void SaveState(IStateRepresentation a_state)
    {
      var variables = a_state.GetVariables().ToDictionary(a_item => a_item.Key, a_item => a_item.Value);
      var notSerialized = new HashSet<FullKey>(NotSerializedData);
      var data = m_dataSerializer.Serialize(variables.Where(a_item => !notSerialized.Contains(a_item.Key)).ToDictionary(a_item => a_item.Key.ToString(), a_item => a_item.Value));
      var extra = SaveData(variables).ToList();

      var columns = new[] { "WI_INSTANCE_ID", "WI_TYPE_ID", "WI_CURRENT_STATE", "WI_CURRENT_DATA" }.Concat(extra.Select(a_parameter => a_parameter.Name)).ToList();
      var updates = columns.Skip(1).Select(a_column => a_column + "=EXCLUDED." + a_column).Concat(new[] { "WI_STATE_CHANGED=EXCLUDED.WI_STATE_CHANGED" });
      var sql = "INSERT INTO WORKFLOW_INSTANCE (" + string.Join(",", columns) + ",WI_INSTANCE_CREATED,WI_STATE_CHANGED) VALUES (" +
        string.Join(",", columns.Select(a_column => "@" + a_column)) + ",@WI_NOW,@WI_NOW) ON CONFLICT (WI_INSTANCE_ID) DO UPDATE SET " + string.Join(",", updates);

      var parameters = new List<ADOParameter>
      {
        new ADOPersistenceParameter("WI_INSTANCE_ID", InstanceId, DbType.Guid),
        new ADOPersistenceParameter("WI_TYPE_ID", (m_workflow as RuntimeWorkflow)?.TypeId, DbType.Guid),
        new ADOPersistenceParameter("WI_CURRENT_STATE", a_state.CurrentOperation, DbType.String),
        new ADOPersistenceParameter("WI_CURRENT_DATA", data, DbType.String),
        new ADOPersistenceParameter("WI_NOW", DateTime.UtcNow, DbType.DateTime)
      };
      parameters.AddRange(extra);
      PersistenceDataContext.ExecuteNonQuery(sql, parameters.ToArray());

      PersistenceDataContext.ExecuteNonQuery(
        "INSERT INTO WORKFLOW_MONITOR (WM_INSTANCE_ID,WM_STATUS,WM_STATUS_CHANGED,WM_WORKER_STAMP) VALUES (@WM_INSTANCE_ID,@WM_STATUS,@WM_NOW,@WM_WORKER_STAMP)" +
        " ON CONFLICT (WM_INSTANCE_ID) DO UPDATE SET WM_STATUS=EXCLUDED.WM_STATUS,WM_STATUS_CHANGED=EXCLUDED.WM_STATUS_CHANGED,WM_WORKER_STAMP=EXCLUDED.WM_WORKER_STAMP",
        new ADOParameter("WM_INSTANCE_ID", InstanceId, DbType.Guid),
        new ADOParameter("WM_STATUS", (int)a_state.CurrentStatus, DbType.Int32),
        new ADOParameter("WM_NOW", DateTime.UtcNow, DbType.DateTime),
        new ADOParameter("WM_WORKER_STAMP", a_state.Ticket.WorkerStamp, DbType.String));
    }

    public IStateRepresentation LoadState()
    {
      var additional = AdditionalColumns.ToList();
      var sql = "SELECT WI_CURRENT_STATE,WI_CURRENT_DATA,WM_STATUS,WM_WORKER_STAMP" + string.Concat(additional.Select(a_column => "," + a_column)) +
        " FROM WORKFLOW_INSTANCE INNER JOIN WORKFLOW_MONITOR ON WI_INSTANCE_ID=WM_INSTANCE_ID WHERE WI_INSTANCE_ID=@WI_INSTANCE_ID";

      string state, data, stamp;
      int status;
      var columns = new Dictionary<string, object>();
      using (var reader = PersistenceDataContext.ExecuteReader(sql, new ADOParameter("WI_INSTANCE_ID", InstanceId, DbType.Guid)))
      {
        if (!reader.Read())
          return null;

        state = reader.GetString("WI_CURRENT_STATE");
        data = reader.GetString("WI_CURRENT_DATA");
        status = reader.GetInt32("WM_STATUS") ?? 0;
        stamp = reader.GetString("WM_WORKER_STAMP");
        foreach (var column in additional)
        {
          var value = reader[column];
          columns[column] = value is DBNull ? null : value;
        }
      }

      var variables = new VariablesCollection();
      foreach (var item in m_dataSerializer.Deserialize(data))
        variables[FullKey.Parse(item.Key)] = item.Value;
      foreach (var item in LoadData(columns))
        variables[FullKey.Parse(item.Key)] = item.Value;

      return new StateRepresentation(InstanceId, state, (ExecutionStatus)status, stamp, variables);
    }

    public Ticket GetTicket()
    {
      using (var reader = PersistenceDataContext.ExecuteReader(
        "SELECT WI_CURRENT_STATE,WM_WORKER_STAMP FROM WORKFLOW_INSTANCE INNER JOIN WORKFLOW_MONITOR ON WI_INSTANCE_ID=WM_INSTANCE_ID WHERE WI_INSTANCE_ID=@WI_INSTANCE_ID",
        new ADOParameter("WI_INSTANCE_ID", InstanceId, DbType.Guid)))
      {
        return reader.Read() ? new Ticket(reader.GetString("WI_CURRENT_STATE"), reader.GetString("WM_WORKER_STAMP")) : Ticket.Empty;
      }
    }

    public Guid? GetTypeId()
    {
      var value = PersistenceDataContext.ExecuteScalar("SELECT WI_TYPE_ID FROM WORKFLOW_INSTANCE WHERE WI_INSTANCE_ID=@WI_INSTANCE_ID",
        new ADOParameter("WI_INSTANCE_ID", InstanceId, DbType.Guid));
      return value == null ? (Guid?)null : (Guid)value;
    }
  }
}
