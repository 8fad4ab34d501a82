// Stand-in for the workflow state machine engine (RentaRel.WorkflowStateMachine, not in the tree).
using System;
using System.IO;
using System.IO.Compression;

namespace RentaRel.WorkflowStateMachine.Impl.Tracking.Compression
{
  /// <summary>
  /// Compresses the stored data of tracked steps.
  /// </summary>
  public interface ITrackingDataCompressionService
  {
    byte[] Compress(byte[] a_data);

    byte[] Decompress(byte[] a_data);
  }

  /// <summary>
  /// How the engine compresses tracking data: the algorithm, and whether compression runs in the process (Local)
  /// rather than in the database.
  /// </summary>
  [Flags]
  public enum CompressionMode
  {
    None = 0,
    Deflate = 1,
    Local = 2
  }

  /// <summary>
  /// How the tracking data is compressed.
  /// </summary>
  public class CompressionParameters
  {
    public CompressionMode Mode { get; set; }
  }

  /// <summary>
  /// Compresses with deflate when the parameters ask for it; data stored uncompressed is read as it is.
  /// </summary>
  public class TrackingDataDeflateCompressionService : ITrackingDataCompressionService
  {
    private const byte Deflated = 1;
    private const byte Plain = 0;

    private readonly CompressionParameters m_parameters;

    public TrackingDataDeflateCompressionService(CompressionParameters a_parameters)
    {
      m_parameters = a_parameters;
    }

    public byte[] Compress(byte[] a_data)
    {
      if ((m_parameters.Mode & CompressionMode.Deflate) == 0)
        return Prefix(Plain, a_data);

      using (var output = new MemoryStream())
      {
        using (var deflate = new DeflateStream(output, System.IO.Compression.CompressionMode.Compress, true))
          deflate.Write(a_data, 0, a_data.Length);
        return Prefix(Deflated, output.ToArray());
      }
    }

    public byte[] Decompress(byte[] a_data)
    {
      var body = new byte[a_data.Length - 1];
      Array.Copy(a_data, 1, body, 0, body.Length);
      if (a_data[0] == Plain)
        return body;

      using (var input = new DeflateStream(new MemoryStream(body), System.IO.Compression.CompressionMode.Decompress))
      using (var output = new MemoryStream())
      {
        input.CopyTo(output);
        return output.ToArray();
      }
    }

    private static byte[] Prefix(byte a_marker, byte[] a_data)
    {
      var result = new byte[a_data.Length + 1];
      result[0] = a_marker;
      Array.Copy(a_data, 0, result, 1, a_data.Length);
      return result;
    }
  }
}
