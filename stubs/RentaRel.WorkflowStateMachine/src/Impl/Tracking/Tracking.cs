// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;
using RentaRel.WorkflowStateMachine.Impl.Tracking.Compression;

namespace RentaRel.WorkflowStateMachine.Impl.Tracking
{
  /// <summary>
  /// Writes the data of a tracked step (by name) as text and reads it back.
  /// </summary>
  public interface ITrackingDataSerializer
  {
    string Serialize(IDictionary<string, object> a_data);

    IDictionary<string, object> Deserialize(string a_data);
  }

  /// <summary>
  /// Writes the data binary-serialized, as base64 text.
  /// </summary>
  public class DefaultTrackingDataSerializer : ITrackingDataSerializer
  {
    public string Serialize(IDictionary<string, object> a_data)
    {
      using (var stream = new MemoryStream())
      {
        new BinaryFormatter().Serialize(stream, new Dictionary<string, object>(a_data));
        return Convert.ToBase64String(stream.ToArray());
      }
    }

    public IDictionary<string, object> Deserialize(string a_data)
    {
      using (var stream = new MemoryStream(Convert.FromBase64String(a_data)))
        return (Dictionary<string, object>)new BinaryFormatter().Deserialize(stream);
    }
  }

  /// <summary>
  /// A tracked step.
  /// </summary>
  [Serializable]
  public class TrackingEvent : ITrackingEvent
  {
    public long Id { get; set; }

    public string Operation { get; set; }

    public ExecutionStatus Status { get; set; }

    public DateTime Date { get; set; }

    public bool HasData { get; set; }
  }

  /// <summary>
  /// The data of a tracked step.
  /// </summary>
  [Serializable]
  public class TrackingEventData : ITrackingEventData
  {
    public long Id { get; set; }

    public string Input { get; set; }

    public string Output { get; set; }

    public string Error { get; set; }

    public IReadOnlyDictionary<string, object> Info { get; set; }

    public ICollection<byte> Blob { get; set; }
  }

  /// <summary>
  /// Writes an instance's steps to WORKFLOW_TRACKING, each change of state within the step's transaction. A tracking
  /// error is handed to <see cref="HandleException"/> and does not stop the step.
  /// </summary>
  public class TrackingService : ITrackingService, IEventSubscriber
  {
    private readonly ITrackingDataSerializer m_dataSerializer;

    public TrackingService(IWorkflow a_workflow, Guid a_instanceId, ITrackingDataSerializer a_dataSerializer)
    {
      InstanceId = a_instanceId;
      m_dataSerializer = a_dataSerializer;
    }

    public Guid InstanceId { get; }

    protected IDataContext TrackingDataContext => DataContext.Current("WORKFLOW_TRACKING");

    public virtual void Subscribe(IStateMachine a_machine)
    {
      a_machine.StateChanged += (s, e) => TrySaveOperationEvent(e.CurrentState, e.CurrentState.CurrentStatus);
    }

    public void SaveWorkflowEvent(IStateRepresentation a_state, ExecutionStatus a_status)
    {
      var data = new Dictionary<string, object>
      {
        ["Info"] = new Dictionary<string, object>(a_state.TrackingData.Info),
        ["Input"] = a_state.TrackingData.Input,
        ["Output"] = a_state.TrackingData.Output,
        ["Error"] = a_state.TrackingData.Error
      };
      TrackingDataContext.ExecuteNonQuery(
        "INSERT INTO WORKFLOW_TRACKING (WT_INSTANCE_ID,WT_EXECUTION,WT_OPERATION,WT_STATUS,WT_DATE,WT_DATA) VALUES (@WT_INSTANCE_ID," +
        "(SELECT COUNT(*) FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@WT_INSTANCE_ID),@WT_OPERATION,@WT_STATUS,@WT_DATE,@WT_DATA)",
        new ADOTrackingParameter("WT_INSTANCE_ID", InstanceId, DbType.Guid),
        new ADOTrackingParameter("WT_OPERATION", a_state.CurrentOperation, DbType.String),
        new ADOTrackingParameter("WT_STATUS", (int)a_status, DbType.Int32),
        new ADOTrackingParameter("WT_DATE", DateTime.UtcNow, DbType.DateTime),
        new ADOTrackingParameter("WT_DATA", Pack(Encoding.UTF8.GetBytes(m_dataSerializer.Serialize(data))), DbType.Binary));
    }

    /// <summary>
    /// Writes a step, handing an error to <see cref="HandleException"/>.
    /// </summary>
    protected bool TrySaveOperationEvent(IStateRepresentation a_state, ExecutionStatus a_status)
    {
      try
      {
        SaveWorkflowEvent(a_state, a_status);
        return true;
      }
      catch (Exception ex)
      {
        HandleException(ex);
        return false;
      }
    }

    protected virtual void HandleException(Exception a_exception)
    {
    }

    /// <summary>
    /// Prepares the bytes of the data for storing; the base class stores them as they are.
    /// </summary>
    protected virtual byte[] Pack(byte[] a_data) => a_data;

    protected virtual byte[] Unpack(byte[] a_data) => a_data;

    /// <summary>
    /// Reads the instance's steps in order.
    /// </summary>
    public IEnumerable<ITrackingEvent> ReadEvents()
    {
      var events = new List<ITrackingEvent>();
      using (var reader = TrackingDataContext.ExecuteReader(
        "SELECT WT_TRACKING_ID,WT_OPERATION,WT_STATUS,WT_DATE,WT_DATA FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@WT_INSTANCE_ID ORDER BY WT_TRACKING_ID",
        new ADOTrackingParameter("WT_INSTANCE_ID", InstanceId, DbType.Guid)))
      {
        while (reader.Read())
          events.Add(ReadOperationEvent(reader));
      }
      return events;
    }

    public IEnumerable<ITrackingEventData> ReadEventsData()
    {
      var data = new List<ITrackingEventData>();
      using (var reader = TrackingDataContext.ExecuteReader(
        "SELECT WT_TRACKING_ID,WT_DATA FROM WORKFLOW_TRACKING WHERE WT_INSTANCE_ID=@WT_INSTANCE_ID AND WT_DATA IS NOT NULL ORDER BY WT_TRACKING_ID",
        new ADOTrackingParameter("WT_INSTANCE_ID", InstanceId, DbType.Guid)))
      {
        while (reader.Read())
          data.Add(ReadEventData(Convert.ToInt64(reader.GetValue(0)), (byte[])reader.GetValue(1)));
      }
      return data;
    }

    public IEnumerable<ITrackingEventData> ReadEventsData(long[] a_trackingIds)
    {
      var ids = new HashSet<long>(a_trackingIds);
      return ReadEventsData().Where(a_data => ids.Contains(a_data.Id)).ToList();
    }

    public ITrackingEventData ReadEventData(long a_trackingId)
    {
      return ReadEventsData(new[] { a_trackingId }).FirstOrDefault();
    }

    private ITrackingEventData ReadEventData(long a_trackingId, byte[] a_bytes)
    {
      var values = m_dataSerializer.Deserialize(Encoding.UTF8.GetString(Unpack(a_bytes)));
      return new TrackingEventData
      {
        Id = a_trackingId,
        Info = new System.Collections.ObjectModel.ReadOnlyDictionary<string, object>((IDictionary<string, object>)values["Info"]),
        Input = (string)values["Input"],
        Output = (string)values["Output"],
        Error = (string)values["Error"],
        Blob = a_bytes
      };
    }

    /// <summary>
    /// Reads a step from a row whose first five columns are its id, operation, status, date and data (or null).
    /// </summary>
    protected ITrackingEvent ReadOperationEvent(IDataReader a_reader)
    {
      return new TrackingEvent
      {
        Id = Convert.ToInt64(a_reader.GetValue(0)),
        Operation = a_reader.IsDBNull(1) ? null : a_reader.GetString(1),
        Status = (ExecutionStatus)Convert.ToInt32(a_reader.GetValue(2)),
        Date = Convert.ToDateTime(a_reader.GetValue(3)),
        HasData = !a_reader.IsDBNull(4)
      };
    }

    /// <summary>
    /// A parameter of a tracking command (named without a prefix, as the columns it writes).
    /// </summary>
    public class ADOTrackingParameter : ADOParameter
    {
      public ADOTrackingParameter(string a_name, object a_value, DbType a_dbType) : base(a_name, a_value, a_dbType)
      {
      }
    }
  }

  /// <summary>
  /// Tracking whose step data is stored compressed.
  /// </summary>
  public class CompressedTrackingService : TrackingService
  {
    private readonly ITrackingDataCompressionService m_compressionService;

    public CompressedTrackingService(IWorkflow a_workflow, Guid a_instanceId, ITrackingDataSerializer a_dataSerializer, ITrackingDataCompressionService a_compressionService)
      : base(a_workflow, a_instanceId, a_dataSerializer)
    {
      m_compressionService = a_compressionService;
    }

    protected override byte[] Pack(byte[] a_data) => m_compressionService.Compress(a_data);

    protected override byte[] Unpack(byte[] a_data) => m_compressionService.Decompress(a_data);
  }
}
