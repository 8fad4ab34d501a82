using System.Linq.Expressions;
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Helpers.Elements
{
    /// <summary>
    /// Builds the HTML field name of a model expression, e.g. x =&gt; x.Address.Street gives
    /// "Address.Street".
    /// </summary>
    public static class CustomExpressionHelper
    {
        /// <summary>
        /// Same as MVC's ExpressionHelper, but a conversion around the body (a value-type member
        /// read as object) is looked through first.
        /// </summary>
        public static string GetExpressionText(LambdaExpression a_expression)
        {
            var body = a_expression.Body;
            while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
            {
                body = ((UnaryExpression)body).Operand;
            }
            return ExpressionHelper.GetExpressionText(body == a_expression.Body
                ? a_expression
                : Expression.Lambda(body, a_expression.Parameters));
        }
    }
}
