using System;

namespace RentaRel.BusinessPlatform.Common.Validation {
  /// <summary>
  /// The array must have at least one item.
  /// </summary>
  public sealed class ArrayNotEmptyValidatorAttribute : ValidatorAttribute {
    /// <inheritdoc />
    public override string Validate(object a_value, string a_name) {
      var array = a_value as Array;
      return array == null || array.Length == 0 ? string.Format("{0}: at least one value is required.", a_name) : null;
    }
  }
}
