// Stands in for FileSignatures' FileFormatInspector and FileFormat: a file's format from the signature bytes it begins with.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FileSignatures {
  /// <summary>
  /// A file format: its signature, usual extension (without the dot) and media type.
  /// </summary>
  public class FileFormat {
    public FileFormat(byte[] a_signature, string a_mediaType, string a_extension) {
      Signature = a_signature;
      MediaType = a_mediaType;
      Extension = a_extension;
    }

    public byte[] Signature { get; }

    public string MediaType { get; }

    public string Extension { get; }
  }

  /// <summary>
  /// Finds the format of a stream's content by the signature it begins with.
  /// </summary>
  public class FileFormatInspector {
    private static readonly FileFormat[] Sm_formats = {
      new FileFormat(new byte[] { 0x25, 0x50, 0x44, 0x46 }, "application/pdf", "pdf"),
      new FileFormat(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, "image/png", "png"),
      new FileFormat(new byte[] { 0xFF, 0xD8, 0xFF }, "image/jpeg", "jpg"),
      new FileFormat(new byte[] { 0x47, 0x49, 0x46, 0x38 }, "image/gif", "gif"),
      new FileFormat(new byte[] { 0x49, 0x49, 0x2A, 0x00 }, "image/tiff", "tif"),
      new FileFormat(new byte[] { 0x4D, 0x4D, 0x00, 0x2A }, "image/tiff", "tif"),
      new FileFormat(new byte[] { 0x42, 0x4D }, "image/bmp", "bmp"),
      new FileFormat(new byte[] { 0x50, 0x4B, 0x03, 0x04 }, "application/zip", "zip"),
    };

    /// <summary>
    /// Gives the format the stream's content begins with, or null for an unknown one; the stream is read from its
    /// start and left there.
    /// </summary>
    public FileFormat DetermineFileFormat(Stream a_stream) {
      var head = new byte[Sm_formats.Max(f => f.Signature.Length)];
      a_stream.Position = 0;
      var read = a_stream.Read(head, 0, head.Length);
      a_stream.Position = 0;
      return Sm_formats.FirstOrDefault(f => read >= f.Signature.Length && f.Signature.SequenceEqual(head.Take(f.Signature.Length)));
    }

    /// <summary>
    /// As <see cref="DetermineFileFormat(Stream)"/>, a format of the extension <paramref name="a_extension"/> (with or
    /// without the dot) first where the content fits several.
    /// </summary>
    public FileFormat DetermineFileFormat(Stream a_stream, string a_extension) {
      var head = new byte[Sm_formats.Max(f => f.Signature.Length)];
      a_stream.Position = 0;
      var read = a_stream.Read(head, 0, head.Length);
      a_stream.Position = 0;
      var extension = (a_extension ?? string.Empty).TrimStart('.');
      return Sm_formats.Where(f => read >= f.Signature.Length && f.Signature.SequenceEqual(head.Take(f.Signature.Length)))
        .OrderBy(f => string.Equals(f.Extension, extension, System.StringComparison.OrdinalIgnoreCase) ? 0 : 1).FirstOrDefault();
    }

    internal static FileFormat[] Formats => Sm_formats;
  }

  /// <summary>
  /// The file formats the inspector knows.
  /// </summary>
  public static class FileFormatLocator {
    public static IEnumerable<FileFormat> GetFormats() => FileFormatInspector.Formats;
  }
}
