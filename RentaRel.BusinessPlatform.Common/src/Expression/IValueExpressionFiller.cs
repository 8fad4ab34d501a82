using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Common.Expression {
  /// <summary>
  /// Gives value expressions to the definition's formulas.
  /// </summary>
  public interface IValueExpressionFiller {
    /// <summary>
    /// Gives a value expression.
    /// </summary>
    ValueExpression FillValueExpression(FillValueExpressionArgs a_fillValueExpressionArgs);
  }
}
