using System;
using System.IO;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// Where and in which version an SDO file is stored: its storage root, its name there, its
  /// content hash and last change.
  /// </summary>
  public class SdoVersionStorageInfo {
    /// <summary>
    /// Creates the info for the file <paramref name="a_fileName"/> kept in <paramref name="a_storage"/>.
    /// </summary>
    public SdoVersionStorageInfo(string a_storage, string a_fileName) {
      Storage = a_storage;
      FileName = a_fileName;
    }

    /// <summary>
    /// Gets the storage root (a folder, or empty for the version server).
    /// </summary>
    public string Storage { get; }

    /// <summary>
    /// Gets the file name within the storage.
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// Gets or sets the hash of the stored content.
    /// </summary>
    public string ContentHash { get; set; }

    /// <summary>
    /// Gets or sets when the stored version was last changed.
    /// </summary>
    public DateTime? ModifyDate { get; set; }

    /// <summary>
    /// Describes a file kept on a local disk under <paramref name="a_directory"/>.
    /// </summary>
    public static SdoVersionStorageInfo FromLocalDisk(string a_directory, string a_relativePath) {
      var fullPath = Path.Combine(a_directory, a_relativePath.TrimStart('\\', '/'));
      return new SdoVersionStorageInfo(a_directory, a_relativePath) {
        ModifyDate = File.Exists(fullPath) ? File.GetLastWriteTime(fullPath) : (DateTime?)null
      };
    }
  }
}
