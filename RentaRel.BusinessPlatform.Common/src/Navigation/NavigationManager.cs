using RentaRel.BusinessPlatform.Common.Navigation.Interfaces;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Common.Navigation {
  /// <summary>
  /// Builds the links to the platform's elements (lists, forms, workflows, reports...).
  /// </summary>
  public static class NavigationManager {
    /// <summary>
    /// Builds the link to the element the navigation data points at, with the address builder the
    /// application registered for that kind of data.
    /// </summary>
    public static string GenerateElementLink<T>(T a_navigationData) {
      return ObjectBuilder.GetInstance<IAddressBuilder<T>>().GenerateLink(a_navigationData);
    }
  }
}
