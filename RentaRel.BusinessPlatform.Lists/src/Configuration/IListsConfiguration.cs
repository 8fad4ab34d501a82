using RentaRel.BusinessPlatform.Guts.ModularFilter;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Lists.Configuration {
  /// <summary>
  /// The lists' settings of an element: the types a list configuration may hold and the animation length.
  /// </summary>
  public interface IListsConfiguration : IApplicationConfiguration {
    TypeReferenceCollection TypeReferenceTemplates { get; }

    int AnimationDuration { get; }
  }
}
