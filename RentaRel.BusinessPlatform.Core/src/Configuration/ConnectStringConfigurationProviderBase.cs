using System.Configuration;

namespace RentaRel.BusinessPlatform.Core.Configuration {
  /// <summary>
  /// Connection strings read from the <c>connectionStrings</c> section of the host's
  /// configuration file. Hosts export a sealed subclass with
  /// <see cref="PlatformConfigMetadataAttribute"/>.
  /// </summary>
  public abstract class ConnectStringConfigurationProviderBase : IConnectionStringsConfiguration {
    #region Fields

    /// <summary>
    /// Name of the business database's connection string, the one the platform's data contexts
    /// use.
    /// </summary>
    public const string BusinessDatabaseConnectionStringName = "CONNECT_STRING";

    #endregion // Fields

    #region IConnectionStringsConfiguration Members

    /// <summary>
    /// Gets the <c>CONNECT_STRING</c> connection string, or <see langword="null"/> if it is not
    /// configured.
    /// </summary>
    public virtual string BusinessDatabaseConnectionString {
      get { return ConfigurationManager.ConnectionStrings[BusinessDatabaseConnectionStringName]?.ConnectionString; }
    }

    #endregion // IConnectionStringsConfiguration Members
  }
}
