// Stands in for RentaRel.VersionServer.Impl.Integration.WindowsIdentityVersionServerContextManager, the
// version server context of the process's Windows identity; no member of it is called yet.
using RentaRel.VersionServer.Integration;

namespace RentaRel.VersionServer.Impl.Integration {
  /// <summary>
  /// The version server context of the identity the process runs as.
  /// </summary>
  public class WindowsIdentityVersionServerContextManager : IVersionServerContextManager {
  }
}
