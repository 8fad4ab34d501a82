// Stands in for VTS2.Core.Links, the ports of VTS2 blocks and the links between them that carry records.
using System;
using System.Collections.Generic;
using VTS2.Base.Data;
using VTS2.Base.Data.Query;
using VTS2.Base.Data.SchemaRT;
using VTS2.Core.Blocks;

namespace VTS2.Core.Links {
  /// <summary>
  /// A port of a block: records come in through an input port and leave through an output port.
  /// </summary>
  public class LinkPort {
    public LinkPort(BaseBlock a_parent, string a_name, PortInfoAttribute.IO a_direction) {
      ParentObject = a_parent;
      Name = a_name;
      Direction = a_direction;
    }

    /// <summary>
    /// Gets the block the port belongs to.
    /// </summary>
    public BaseBlock ParentObject { get; }

    /// <summary>
    /// Gets the port name (the name of the block's field).
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets whether records come in or leave through the port.
    /// </summary>
    public PortInfoAttribute.IO Direction { get; }

    /// <summary>
    /// Gets the link attached to the port; null when unconnected.
    /// </summary>
    public BlockLink Link { get; internal set; }

    /// <summary>
    /// Gets the port at the other end of the link.
    /// </summary>
    public LinkPort OtherSidePort => Link == null ? null : ReferenceEquals(Link.From, this) ? Link.To : Link.From;

    /// <summary>
    /// Whether the block at the other end will send no more records in this thread.
    /// </summary>
    public bool IsOtherSideEof(RuntimeThreadContext a_context) {
      return Link == null || Link.IsEof(a_context);
    }

    /// <summary>
    /// The schema of the records passing the port: for an output port what its block sends, for
    /// an input port what the block at the other end sends.
    /// </summary>
    public IRootedBso GetRecordSchema() {
      if (Direction == PortInfoAttribute.IO.Outport) {
        return ParentObject.InvokePortMethod<IRootedBso>(Name, "GetRecordSchema");
      }
      return OtherSidePort?.GetRecordSchema();
    }

    /// <summary>
    /// The schema of the queries passing the port (asked upstream); null when none is declared.
    /// </summary>
    public IRootedBso GetQuerySchema() {
      if (Direction == PortInfoAttribute.IO.Inport) {
        return ParentObject.InvokePortMethod<IRootedBso>(Name, "GetQuerySchema");
      }
      return OtherSidePort?.GetQuerySchema();
    }

    public override string ToString() => ParentObject.Name + "." + Name;
  }

  /// <summary>
  /// A link from an output port to an input port. Records put on the link wait in a per-thread
  /// queue until the receiving block takes them.
  /// </summary>
  public class BlockLink {
    private readonly Dictionary<RuntimeThreadContext, ThreadState> m_threads = new Dictionary<RuntimeThreadContext, ThreadState>();

    internal BlockLink(LinkPort a_from, LinkPort a_to) {
      From = a_from;
      To = a_to;
    }

    /// <summary>
    /// Gets the output port the link leaves from.
    /// </summary>
    public LinkPort From { get; }

    /// <summary>
    /// Gets the input port the link leads to.
    /// </summary>
    public LinkPort To { get; }

    /// <summary>
    /// The next record for the receiving block; null when none is available now (see
    /// <see cref="IsEof"/>). A sending block that needs driving is asked to process until it
    /// puts a record on the link or ends.
    /// </summary>
    public DataRecord GetData(QueryRecord a_what, RuntimeThreadContext a_context) {
      var state = State(a_context);
      while (state.Queue.Count == 0 && !state.Eof) {
        if (!From.ParentObject.ProduceData(From, a_what, a_context)) {
          state.Eof = true;
        }
      }
      return state.Queue.Count > 0 ? state.Queue.Dequeue() : null;
    }

    /// <summary>
    /// Sends a record to the receiving block.
    /// </summary>
    public void PutData(DataRecord a_record, RuntimeThreadContext a_context) {
      State(a_context).Queue.Enqueue(a_record);
    }

    internal bool IsEof(RuntimeThreadContext a_context) {
      var state = State(a_context);
      return state.Eof && state.Queue.Count == 0;
    }

    internal void Reset() {
      lock (m_threads) {
        m_threads.Clear();
      }
    }

    private ThreadState State(RuntimeThreadContext a_context) {
      lock (m_threads) {
        ThreadState state;
        if (!m_threads.TryGetValue(a_context, out state)) {
          state = new ThreadState();
          m_threads.Add(a_context, state);
        }
        return state;
      }
    }

    private class ThreadState {
      public readonly Queue<DataRecord> Queue = new Queue<DataRecord>();
      public bool Eof;
    }
  }
}
