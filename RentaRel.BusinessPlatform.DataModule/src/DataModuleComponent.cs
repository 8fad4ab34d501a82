using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.BusinessPlatform.DataModule.Context;
using RentaRel.Framework;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// The data module's component in the web applications: registers its runtime provider and initializes it.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.DataAccess, PlatformElementType.ApplicationComponent, ApplicationComponentSource.ClassfileInAssembly)]
  public sealed class DataModuleComponent : IApplicationComponent
  {
    public void Initialize()
    {
      ObjectBuilder.RegisterType<IDbContextRuntimeProvider, DbContextRuntimeProvider>(Scope.ApplicationInstance);
      ObjectBuilder.GetInstance<IDbContextRuntimeProvider>().Initialize();
    }

    public void TearDown()
    {
    }
  }
}
