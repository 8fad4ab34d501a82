using System.Configuration;

namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// Reads configuration sections of the host's configuration file.
  /// </summary>
  public static class ConfigurationLoader {
    /// <summary>
    /// Gets a configuration section.
    /// </summary>
    /// <param name="a_sectionName">The section's name.</param>
    /// <param name="throwException">Whether a missing section (or one of another type) throws
    /// instead of giving <see langword="null"/>.</param>
    /// <exception cref="ConfigurationErrorsException">The section is missing and
    /// <paramref name="throwException"/> is set.</exception>
    public static T GetSection<T>(string a_sectionName, bool throwException) where T : ConfigurationSection {
      var section = ConfigurationManager.GetSection(a_sectionName) as T;
      if (section == null && throwException) {
        throw new ConfigurationErrorsException(string.Format("The configuration section '{0}' of type {1} is missing.", a_sectionName, typeof(T).FullName));
      }
      return section;
    }
  }
}
