using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions {
  /// <summary>
  /// Sending and receiving <see cref="Envelope"/>s. On the wire an envelope is its address frames, an empty
  /// delimiter frame, a frame with the message type's name and a frame with the serialized message.
  /// </summary>
  public static class ZmqExtensions {
    #region Frames

    /// <summary>
    /// Gets the frame of an address (or identity) string.
    /// </summary>
    public static Frame GetFrame(this string a_value) {
      return new Frame(Encoding.UTF8.GetBytes(a_value ?? string.Empty));
    }

    /// <summary>
    /// Gets the string an address frame carries.
    /// </summary>
    public static string GetString(this Frame a_frame) {
      return a_frame == null ? null : Encoding.UTF8.GetString(a_frame.Buffer);
    }

    /// <summary>
    /// Gets the string a socket identity carries.
    /// </summary>
    public static string GetString(this byte[] a_buffer) {
      return a_buffer == null ? null : Encoding.UTF8.GetString(a_buffer);
    }

    #endregion

    #region Sockets

    /// <summary>
    /// Creates a socket with a random identity, connected to the in-process endpoint <paramref name="a_name"/>.
    /// </summary>
    public static ZmqSocket CreateInternalSocket(this ZmqContext a_context, SocketType a_socketType, string a_name) {
      var socket = a_context.CreateInternalRandomSocket(a_socketType);
      socket.Connect(GetInternalAddress(a_name));
      return socket;
    }

    /// <summary>
    /// Creates an unconnected socket with a random identity.
    /// </summary>
    public static ZmqSocket CreateInternalRandomSocket(this ZmqContext a_context, SocketType a_socketType) {
      var socket = a_context.CreateSocket(a_socketType);
      socket.Identity = Encoding.UTF8.GetBytes(Guid.NewGuid().ToString("N"));
      return socket;
    }

    /// <summary>
    /// Gets the in-process endpoint of the name.
    /// </summary>
    public static string GetInternalAddress(string a_name) {
      return a_name.StartsWith("inproc://", StringComparison.Ordinal) ? a_name : "inproc://" + a_name;
    }

    #endregion

    #region Envelopes

    /// <summary>
    /// Sends an envelope.
    /// </summary>
    public static void SendEnvelope(this ZmqSocket a_socket, Envelope a_envelope) {
      a_socket.SendMessage(ToZmqMessage(a_envelope));
    }

    /// <summary>
    /// Receives an envelope, waiting at most <paramref name="a_timeout"/>; <see langword="null"/> when none came.
    /// </summary>
    public static Envelope ReceiveEnvelope(this ZmqSocket a_socket, TimeSpan a_timeout) {
      var message = a_socket.ReceiveMessage(a_timeout);
      return message.IsEmpty ? null : ToEnvelope(message);
    }

    /// <summary>
    /// Builds the frames of an envelope.
    /// </summary>
    public static ZmqMessage ToZmqMessage(Envelope a_envelope) {
      var message = new ZmqMessage(a_envelope.Addresses);
      message.Append(new Frame(new byte[0]));
      message.Append(GetTypeName(a_envelope.Message.GetType()).GetFrame());
      message.Append(new Frame(Serialize(a_envelope.Message)));
      return message;
    }

    /// <summary>
    /// Reads an envelope from its frames.
    /// </summary>
    public static Envelope ToEnvelope(IEnumerable<Frame> a_frames) {
      var frames = a_frames.ToList();
      var delimiter = frames.FindIndex(a_frame => a_frame.MessageSize == 0);
      if (delimiter < 0 || frames.Count < delimiter + 3)
        throw new InvalidDataException("The frames received are not an envelope.");

      var envelope = new Envelope(Deserialize(frames[delimiter + 2].Buffer));
      foreach (var address in frames.Take(delimiter))
        envelope.AddAddress(address);
      return envelope;
    }

    /// <summary>
    /// Gets the name a message type travels under.
    /// </summary>
    public static string GetTypeName(Type a_messageType) {
      return a_messageType.FullName;
    }

    private static byte[] Serialize(Message a_message) {
      using (var stream = new MemoryStream()) {
        new BinaryFormatter().Serialize(stream, a_message);
        return stream.ToArray();
      }
    }

    private static Message Deserialize(byte[] a_buffer) {
      using (var stream = new MemoryStream(a_buffer)) {
        return (Message)new BinaryFormatter().Deserialize(stream);
      }
    }

    #endregion
  }
}
