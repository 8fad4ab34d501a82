using System;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A dynamic value that is always the value given.
  /// </summary>
  [Serializable]
  public class ConstantValue<T> : DynamicValue<T> {
    /// <summary>
    /// For reading a stored definition back.
    /// </summary>
    public ConstantValue() { }

    public ConstantValue(T a_value) {
      Value = a_value;
    }

    public T Value { get; set; }

    /// <summary>
    /// The value given, as callers read it.
    /// </summary>
    public T Constant => Value;

    protected override T GetValueInternal(IDynamicValueContext a_context) {
      return Value;
    }
  }
}
