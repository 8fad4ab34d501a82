// Stands in for Vision.DataAccess.ClientParams, the database client settings (SQL dialect) the VTS2 database blocks use.
namespace Vision.DataAccess {
  /// <summary>
  /// Settings of a database client.
  /// </summary>
  public class ClientParams {
    /// <summary>
    /// The SQL dialects.
    /// </summary>
    public enum DialectTypes {
      /// <summary>
      /// The engine's own neutral dialect.
      /// </summary>
      DoIt,
      SqlServer,
      Oracle,
      PostgreSql
    }

    /// <summary>
    /// Gets or sets the connection string.
    /// </summary>
    public string ConnectionString { get; set; }

    /// <summary>
    /// Gets or sets the SQL dialect.
    /// </summary>
    public DialectTypes Dialect { get; set; }
  }
}
