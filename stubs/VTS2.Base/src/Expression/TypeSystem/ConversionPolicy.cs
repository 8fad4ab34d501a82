// Stands in for VTS2.Base.Expression.TypeSystem.ConversionPolicy, the rules for converting values between VTS2 types.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VTS2.Base.Expression.TypeSystem {
  /// <summary>
  /// The value conversions a mapping may use, by name; <see cref="DefaultPolicy"/> holds the
  /// unnamed ones.
  /// </summary>
  public class ConversionPolicy {
    /// <summary>
    /// Gets the unnamed conversions, by source and target type.
    /// </summary>
    public IDictionary<Tuple<Type, Type>, Func<object, object>> DefaultPolicy { get; } = new Dictionary<Tuple<Type, Type>, Func<object, object>>();

    /// <summary>
    /// Helpers for filling policies.
    /// </summary>
    public static class NamedPolicy {
      /// <summary>
      /// Adds the usual conversions between numbers and text.
      /// </summary>
      public static void FillCommonConverters(IDictionary<Tuple<Type, Type>, Func<object, object>> a_policy) {
        var types = new[] { typeof(decimal), typeof(long), typeof(double), typeof(string) };
        foreach (var from in types) {
          foreach (var to in types) {
            if (from == to) {
              continue;
            }
            var target = to;
            a_policy[Tuple.Create(from, to)] = v => v == null ? null : Convert.ChangeType(v, target, CultureInfo.InvariantCulture);
          }
        }
      }
    }
  }
}
