namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// Web service settings read from the host's configuration file. Hosts export a sealed subclass with
  /// <see cref="PlatformConfigMetadataAttribute"/>.
  /// </summary>
  public abstract class WebServicesConfigurationProviderBase : IWebServicesConfiguration {
  }
}
