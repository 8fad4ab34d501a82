// Stands in for VTS2.Base.Data.Query.QueryRecord, the query a VTS2 block passes upstream when it asks for data.
namespace VTS2.Base.Data.Query {
  /// <summary>
  /// What a block asks the blocks before it for; null asks for the next record.
  /// </summary>
  public class QueryRecord {
    /// <summary>
    /// Gets or sets the query values, shaped by the port's query schema.
    /// </summary>
    public DataRecord Values { get; set; }
  }
}
