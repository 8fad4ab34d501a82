using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// The web service settings of the platform element.
  /// </summary>
  public interface IWebServicesConfiguration : IApplicationConfiguration {
  }
}
