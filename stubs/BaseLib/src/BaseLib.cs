// Stands in for BaseLib, a small utility library used with the VTS2 engine: reflection, sequence and list helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace BaseLib {
  /// <summary>
  /// Reflection helpers.
  /// </summary>
  public static class ReflectionUtil {
    /// <summary>
    /// The member a lambda such as <c>x =&gt; x.Name</c> reads.
    /// </summary>
    public static MemberInfo GetMember(LambdaExpression a_expression) {
      var body = a_expression.Body;
      if (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked)) {
        body = unary.Operand;
      }
      if (body is MemberExpression member) {
        return member.Member;
      }
      if (body is MethodCallExpression call) {
        return call.Method;
      }
      throw new ArgumentException("The expression does not read a member: " + a_expression, nameof(a_expression));
    }
  }

  /// <summary>
  /// Sequence helpers.
  /// </summary>
  public static class EnumerableExtensions {
    /// <summary>
    /// The items that differ from their type's default (null, 0, ...).
    /// </summary>
    public static IEnumerable<T> NonDefault<T>(this IEnumerable<T> a_items) {
      var comparer = EqualityComparer<T>.Default;
      return a_items.Where(i => !comparer.Equals(i, default(T)));
    }
  }

  /// <summary>
  /// List helpers.
  /// </summary>
  public static class ArrayUtils {
    /// <summary>
    /// Adds <paramref name="a_item"/> unless the list holds an item of its type already.
    /// </summary>
    public static void AddIfTypeNotExists<T>(IList<T> a_list, T a_item) {
      if (!a_list.Any(i => i != null && i.GetType() == a_item.GetType())) {
        a_list.Add(a_item);
      }
    }
  }
}
