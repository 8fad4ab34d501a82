// Stand-in for clrzmq's ZeroMQ.ZmqMessage (the ZeroMQ binding is not served here; NetMQ does the work).
using System.Collections;
using System.Collections.Generic;

namespace ZeroMQ
{
  /// <summary>
  /// A multi-part message: its frames in order. A receive that timed out gives an empty message.
  /// </summary>
  public class ZmqMessage : IEnumerable<Frame>
  {
    private readonly List<Frame> m_frames = new List<Frame>();

    public ZmqMessage()
    {
    }

    public ZmqMessage(IEnumerable<Frame> a_frames)
    {
      m_frames.AddRange(a_frames);
    }

    public int FrameCount => m_frames.Count;

    public bool IsEmpty => m_frames.Count == 0;

    public Frame this[int a_index] => m_frames[a_index];

    public void Append(Frame a_frame)
    {
      m_frames.Add(a_frame);
    }

    public void Append(byte[] a_buffer)
    {
      m_frames.Add(new Frame(a_buffer));
    }

    public IEnumerator<Frame> GetEnumerator() => m_frames.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
