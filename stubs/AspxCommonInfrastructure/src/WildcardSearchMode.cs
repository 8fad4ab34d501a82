// Stands in for AspxCommonInfrastructure.Common.WildcardSearchMode: where wildcards go around a searched value.
namespace AspxCommonInfrastructure.Common {
  public enum WildcardSearchMode {
    None,
    StartsWith,
    EndsWith,
    WholeWord
  }
}
