using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.Guts.Security.User;
using RentaRel.Framework;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Guts {
  /// <summary>
  /// The Guts module in the services layer and the workflow host: the users the services and the workflows work for.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.Guts, PlatformElementType.ServicesLayer | PlatformElementType.Service, ApplicationComponentSource.Application)]
  public sealed class GutsServicesComponent : IApplicationComponent {
    public void Initialize() {
      ObjectBuilder.RegisterType<IUserManager, CallUserManager>(Scope.Singleton);
      ObjectBuilder.RegisterFactory<IUserInfo>(a_container => ObjectBuilder.GetInstance<IUserManager>().GetCurrentUserInfo());
    }

    public void TearDown() {
    }
  }
}
