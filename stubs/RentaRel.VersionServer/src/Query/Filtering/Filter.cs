// Stands in for RentaRel.VersionServer.Query.Filtering.Filter, a condition on versions.
namespace RentaRel.VersionServer.Query.Filtering {
  /// <summary>
  /// A condition a version must meet to be returned by a query.
  /// </summary>
  public abstract partial class Filter {
    /// <summary>
    /// Tells whether the version meets the condition.
    /// </summary>
    public abstract bool IsMatch(VersionInfo a_version);
  }
}
