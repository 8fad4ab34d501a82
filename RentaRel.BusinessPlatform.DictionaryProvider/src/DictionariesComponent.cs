using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Dictionaries;
using Unity;

namespace RentaRel.BusinessPlatform.DictionaryProvider
{
  /// <summary>
  /// The dictionaries module in the web applications: serves the dictionary provider over the dictionary loader the
  /// host registers (none: a provider without a loader).
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.Dictionaries, PlatformElementType.ApplicationComponent, ApplicationComponentSource.ClassfileInAssembly)]
  public sealed class DictionariesComponent : IApplicationComponent
  {
    public void Initialize()
    {
      ObjectBuilder.RegisterFactory<Framework.Dictionaries.DictionaryProvider>(
        a_container => new Framework.Dictionaries.DictionaryProvider(a_container.IsRegistered<IDictionaryLoader>() ? a_container.Resolve<IDictionaryLoader>() : null),
        Scope.ApplicationInstance);
    }

    public void TearDown()
    {
    }
  }
}
