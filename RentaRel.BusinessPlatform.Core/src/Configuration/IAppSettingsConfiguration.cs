using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// The application settings (key/value) of the platform element.
  /// </summary>
  public interface IAppSettingsConfiguration : IApplicationConfiguration {
    /// <summary>
    /// Gets the value of an application setting.
    /// </summary>
    /// <param name="a_key">The setting's key.</param>
    /// <returns>The setting's value, or <see langword="null"/> if there is no such key.</returns>
    string GetValueByKey(string a_key);
  }
}
