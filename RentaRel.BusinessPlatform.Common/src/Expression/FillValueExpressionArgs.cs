namespace RentaRel.BusinessPlatform.Common.Expression {
  /// <summary>
  /// What a value expression is asked for.
  /// </summary>
  public class FillValueExpressionArgs {
  }
}
