using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// Reading dynamic values that may be absent.
  /// </summary>
  public static class DynamicValue {
    public static bool IsNullOrEmpty<T>(DynamicValue<T> a_value) {
      return a_value == null || a_value.IsNullOrEmpty();
    }

    /// <summary>
    /// Also true for a constant holding the type's default value.
    /// </summary>
    public static bool IsNullOrEmptyOrDefault<T>(this DynamicValue<T> a_value) {
      return IsNullOrEmpty(a_value) || a_value is ConstantValue<T> constant && EqualityComparer<T>.Default.Equals(constant.Value, default(T));
    }

    public static T GetValueOrDefault<T>(this DynamicValue<T> a_value, IDynamicValueContext a_context, T a_default) {
      return IsNullOrEmpty(a_value) ? a_default : a_value.GetValue(a_context);
    }

    public static T GetValueOrDefault<T>(this DynamicValue<T> a_value, IDynamicValueContext a_mainControl) {
      return a_value.GetValueOrDefault(a_mainControl, default(T));
    }

    /// <summary>
    /// True when no handler is set.
    /// </summary>
    public static bool IsNullOrEmpty(this DynamicHandler a_handler) {
      return a_handler == null;
    }
  }
}
