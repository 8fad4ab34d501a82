// Stands in for RentaRel.VersionServer.VersionId: the version id made from a guid.
using System;

namespace RentaRel.VersionServer {
  public partial class VersionId {
    /// <summary>
    /// The id of no version.
    /// </summary>
    public static readonly VersionId Empty = new VersionId(Guid.Empty);

    /// <summary>
    /// Gives the id of the version with the guid <paramref name="a_id"/>.
    /// </summary>
    public static implicit operator VersionId(Guid a_id) {
      return new VersionId(a_id);
    }
  }
}
