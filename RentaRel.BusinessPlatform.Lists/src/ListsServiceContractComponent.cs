using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework.Composition;

namespace RentaRel.BusinessPlatform.Lists
{
  /// <summary>
  /// The lists' core (definitions, filters, queries) in the web applications, which the lists web component depends
  /// on: it holds no services of its own to register; the web component registers its definitions' format and
  /// data context.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.ListsServiceContract, PlatformElementType.WebComponent, ApplicationComponentSource.Unknown)]
  public sealed class ListsServiceContractComponent : IApplicationComponent
  {
    public void Initialize()
    {
    }

    public void TearDown()
    {
    }
  }
}
