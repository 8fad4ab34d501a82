/*
 * Gets the member name from a lambda such as x => x.Name, first removing the Convert node that
 * boxing a value-type member to object adds; any other body throws InvalidOperationException.
 */
namespace RentaRel.Framework.Base.ReflectionUtilities
{
    using System;
    using System.Linq.Expressions;

    public static class ObjectUtilities
    {
        public static string GetPropertyName<T>(Expression<Func<T, object>> a_expression)
        {
            var expression = a_expression;
            if (a_expression == null) throw new InvalidOperationException();

            var body = expression.Body;
            if (body is UnaryExpression unaryExpression && body.NodeType == ExpressionType.Convert)
                body = unaryExpression.Operand;

            if ((body as MemberExpression) is MemberExpression memberExpression)
            {
                return  memberExpression.Member.Name;
            }

            throw new InvalidOperationException();
        }
    }
}
