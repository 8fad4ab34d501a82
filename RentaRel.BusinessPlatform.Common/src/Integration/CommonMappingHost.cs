using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Common.Integration {
  /// <summary>
  /// Hosts the expressions (VTS2) of the platform's definitions.
  /// </summary>
  public sealed class CommonMappingHost {
    /// <summary>
    /// Gets the one instance.
    /// </summary>
    public static CommonMappingHost I { get; } = new CommonMappingHost();

    private CommonMappingHost() { }

    /// <summary>
    /// Creates a new expression group for a definition's expressions.
    /// </summary>
    public ExpressionGroup GetExpressionGroupWithCommonFunctionsAndDataTrees() {
      return new ExpressionGroup();
    }
  }
}
