using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// The connection strings of the platform element.
  /// </summary>
  public interface IConnectionStringsConfiguration : IApplicationConfiguration {
    /// <summary>
    /// Gets the connection string of the business database.
    /// </summary>
    string BusinessDatabaseConnectionString { get; }
  }
}
