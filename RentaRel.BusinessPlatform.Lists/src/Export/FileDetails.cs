using System;
using System.Text;

namespace RentaRel.BusinessPlatform.Lists.Export {
  /// <summary>
  /// An exported file kept in the session until it is downloaded once.
  /// </summary>
  [Serializable]
  public class FileDetails {
    public FileDetails(byte[] a_content, string a_fileName, string a_mimeType, Encoding a_encoding) {
      Content = a_content;
      FileName = a_fileName;
      MimeType = a_mimeType;
      Encoding = a_encoding;
    }

    /// <summary>
    /// The file an export wrote, in the encoding given.
    /// </summary>
    public FileDetails(Output.OutputFileAbstract a_output, Encoding a_encoding)
      : this(a_encoding.GetBytes(a_output.Content), a_output.OutputFileName, a_output.MimeType, a_encoding) {
    }

    public byte[] Content { get; }

    public string FileName { get; }

    public string MimeType { get; }

    public Encoding Encoding { get; }
  }
}
