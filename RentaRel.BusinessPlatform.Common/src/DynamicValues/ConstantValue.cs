using System;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A dynamic value that is always the value given.
  /// </summary>
  [Serializable]
  public class ConstantValue<T> : DynamicValue<T> {
    public ConstantValue(T a_value) {
      Value = a_value;
    }

    public T Value { get; }

    protected override T GetValueInternal(IDynamicValueContext a_context) {
      return Value;
    }
  }
}
