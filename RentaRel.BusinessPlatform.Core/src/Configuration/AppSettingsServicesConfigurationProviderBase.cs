using System.Configuration;

namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// Application settings read from the <c>appSettings</c> section of the host's configuration
  /// file. Hosts export a sealed subclass with <see cref="PlatformConfigMetadataAttribute"/>.
  /// </summary>
  public abstract class AppSettingsServicesConfigurationProviderBase : IAppSettingsConfiguration {
    #region IAppSettingsConfiguration Members

    /// <summary>
    /// Gets the value of an <c>appSettings</c> key, as the configuration file (after placeholder
    /// replacement) gives it.
    /// </summary>
    /// <param name="a_key">The setting's key.</param>
    /// <returns>The setting's value, or <see langword="null"/> if there is no such key.</returns>
    public virtual string GetValueByKey(string a_key) {
      return ConfigurationManager.AppSettings[a_key];
    }

    #endregion // IAppSettingsConfiguration Members
  }
}
