using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Common.Expression {
  /// <summary>
  /// A definition that owns a group of expressions.
  /// </summary>
  public interface IExpressionGroupOwner {
    /// <summary>
    /// Gets the definition's expression group.
    /// </summary>
    ExpressionGroup GetExpressionGroup();
  }
}
