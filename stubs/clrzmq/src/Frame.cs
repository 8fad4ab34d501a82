// Stand-in for clrzmq's ZeroMQ.Frame (the ZeroMQ binding is not served here; NetMQ does the work).
namespace ZeroMQ
{
  /// <summary>
  /// One part of a multi-part message.
  /// </summary>
  public class Frame
  {
    public Frame(byte[] a_buffer)
    {
      Buffer = a_buffer ?? new byte[0];
    }

    /// <summary>
    /// The bytes of the frame.
    /// </summary>
    public byte[] Buffer { get; }

    public int MessageSize => Buffer.Length;
  }
}
