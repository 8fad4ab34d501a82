using System.Collections.Generic;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// The rights service as the rights administration sees it.
  /// </summary>
  public interface IRights {
    /// <summary>All right definitions (groups and rights).</summary>
    IEnumerable<RightDefinition> GetAllDefinitions(bool a_refresh);

    /// <summary>Stores the role mappings of the given definitions.</summary>
    void Update(IEnumerable<RightDefinition> a_definitions);

    /// <summary>The stored definitions (forms, lists...) that are guarded by the right.</summary>
    IEnumerable<VersionInfo> GetReferents(RightInfo a_right);
  }
}
