using System.Linq;

namespace RentaRel.BusinessPlatform.Common.Extensions {
  /// <summary>
  /// Helpers for binary content.
  /// </summary>
  public static class ByteArrayExtensions {
    private static readonly (byte[] Signature, string MimeType, string Extension)[] Sm_formats = {
      (new byte[] { 0x25, 0x50, 0x44, 0x46 }, "application/pdf", ".pdf"),
      (new byte[] { 0x89, 0x50, 0x4E, 0x47 }, "image/png", ".png"),
      (new byte[] { 0xFF, 0xD8, 0xFF }, "image/jpeg", ".jpg"),
      (new byte[] { 0x47, 0x49, 0x46, 0x38 }, "image/gif", ".gif"),
      (new byte[] { 0x49, 0x49, 0x2A, 0x00 }, "image/tiff", ".tif"),
      (new byte[] { 0x4D, 0x4D, 0x00, 0x2A }, "image/tiff", ".tif"),
      (new byte[] { 0x42, 0x4D }, "image/bmp", ".bmp"),
      (new byte[] { 0x50, 0x4B, 0x03, 0x04 }, "application/zip", ".zip"),
      (new byte[] { 0x1F, 0x8B }, "application/x-gzip", ".gz"),
    };

    /// <summary>
    /// Gives the MIME type the content's leading bytes show, else the default.
    /// </summary>
    public static string GetMimeType(this byte[] a_data, string a_default = "application/octet-stream") {
      var format = Sm_formats.FirstOrDefault(f => a_data != null && a_data.Length >= f.Signature.Length && f.Signature.SequenceEqual(a_data.Take(f.Signature.Length)));
      return format.MimeType ?? a_default;
    }

    /// <summary>
    /// Gives the usual file extension (with its dot) of a MIME type, or an empty text for an unknown one.
    /// </summary>
    public static string GetDefaultExtension(string a_mimeType) {
      return Sm_formats.FirstOrDefault(f => f.MimeType == a_mimeType).Extension ?? string.Empty;
    }
  }
}
