// Stand-in for clrzmq's ZeroMQ.ZmqException and ZeroMQ.ZmqSocketException.
using System;

namespace ZeroMQ
{
  /// <summary>
  /// An error reported by ZeroMQ.
  /// </summary>
  [Serializable]
  public class ZmqException : Exception
  {
    public ZmqException(string a_message)
      : base(a_message)
    {
    }

    protected ZmqException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
      : base(a_info, a_context)
    {
    }
  }

  /// <summary>
  /// An error of a socket operation.
  /// </summary>
  [Serializable]
  public class ZmqSocketException : ZmqException
  {
    public ZmqSocketException(string a_message)
      : base(a_message)
    {
    }

    protected ZmqSocketException(System.Runtime.Serialization.SerializationInfo a_info, System.Runtime.Serialization.StreamingContext a_context)
      : base(a_info, a_context)
    {
    }
  }
}
