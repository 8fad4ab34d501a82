// Stands in for RentaRel.VersionServer.Exceptions.VersionNotExistsException, thrown for an unknown version.
using System;

namespace RentaRel.VersionServer.Exceptions {
  /// <summary>
  /// Thrown when a version is asked for that the version server does not hold.
  /// </summary>
  [Serializable]
  public class VersionNotExistsException : Exception {
    /// <summary>
    /// Initializes a new instance of the <see cref="VersionNotExistsException"/> class.
    /// </summary>
    public VersionNotExistsException(Guid a_versionId) : base("Version " + a_versionId + " does not exist.") {
      VersionId = a_versionId;
    }

    /// <summary>
    /// Gets the id of the missing version.
    /// </summary>
    public Guid VersionId { get; }

    /// <summary>
    /// Gets the message to show in place of the version, naming the missing version's id.
    /// </summary>
    public string GetDetailedMessage(IVersionServerService a_versionServer) {
      return string.Format("{0} ({1})", Message, VersionId);
    }
  }
}
