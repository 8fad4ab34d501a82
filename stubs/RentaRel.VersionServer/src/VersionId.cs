// Stands in for RentaRel.VersionServer.VersionId, the identifier of a version in the version server.
using System;

namespace RentaRel.VersionServer {
  /// <summary>
  /// Identifies one version (definition) stored in the version server.
  /// </summary>
  [Serializable]
  public partial class VersionId {
    /// <summary>
    /// Initializes a new instance of the <see cref="VersionId"/> class (used by serializers).
    /// </summary>
    public VersionId() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionId"/> class.
    /// </summary>
    /// <param name="a_id">The version's guid.</param>
    public VersionId(Guid a_id) {
      Id = a_id;
    }

    /// <summary>
    /// Gets or sets the version's guid.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Tells whether the id is missing or empty.
    /// </summary>
    public static bool IsNullOrEmpty(VersionId a_versionId) {
      return a_versionId == null || a_versionId.Id == Guid.Empty;
    }

    /// <summary>
    /// Gives the version's guid.
    /// </summary>
    public static explicit operator Guid(VersionId a_versionId) {
      return a_versionId.Id;
    }

    /// <summary>
    /// Returns the version's guid as text.
    /// </summary>
    public override string ToString() {
      return Id.ToString();
    }
  }
}
