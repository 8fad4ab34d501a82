using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A context that fills the data of value expressions (the record they read).
  /// </summary>
  public interface IExpressionValueContext {
    ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve);

    ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr);
  }
}
