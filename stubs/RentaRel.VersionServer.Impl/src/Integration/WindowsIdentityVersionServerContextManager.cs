// Stands in for RentaRel.VersionServer.Impl.Integration.WindowsIdentityVersionServerContextManager, the
// version server context of the process's Windows identity.
using System.Security.Principal;
using RentaRel.VersionServer.Integration;

namespace RentaRel.VersionServer.Impl.Integration {
  /// <summary>
  /// The version server context of the identity the process runs as.
  /// </summary>
  public class WindowsIdentityVersionServerContextManager : IVersionServerContextManager {
    /// <inheritdoc />
    public VersionServerContext GetCurrent() {
      return new VersionServerContext(WindowsIdentity.GetCurrent().Name);
    }
  }
}
