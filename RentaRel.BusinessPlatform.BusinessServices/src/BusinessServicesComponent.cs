using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Impl.Integration;

namespace RentaRel.BusinessPlatform.BusinessServices {
  /// <summary>
  /// The business services module in the services layer and the web applications: the version server holding the
  /// applications' definitions (connection string CONNECT_STRING_VERSION_SERVER), read through its cache.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.BusinessServices, PlatformElementType.ServicesLayer | PlatformElementType.Web, ApplicationComponentSource.Application)]
  public sealed class BusinessServicesComponent : IApplicationComponent {
    private const string VersionServerConnectionString = "CONNECT_STRING_VERSION_SERVER";

    public void Initialize() {
      ObjectBuilder.CurrentContainer.RegisterVersionServer(VersionServerConnectionString, "Default");
      ObjectBuilder.CurrentContainer.RegisterCachedVersionServer("Default");
      ObjectBuilder.RegisterFactory<IVersionServerContent>(a_container => (IVersionServerContent)ObjectBuilder.GetInstance<IVersionServerService>());
    }

    public void TearDown() {
    }
  }
}
