using System;
using System.Collections;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A value that is not set: it gives the default of <typeparamref name="T"/>.
  /// </summary>
  [Serializable]
  public class EmptyValue<T> : DynamicValue<T> {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="EmptyValue{T}"/> class.
    /// </summary>
    public EmptyValue() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="EmptyValue{T}"/> class from a parameter dictionary.
    /// </summary>
    public EmptyValue(IDictionary a_params) : base(a_params) { }

    #endregion

    #region Overrides of DynamicValue<T>

    /// <summary>
    /// Returns always true.
    /// </summary>
    public override bool IsNullOrEmpty() {
      return true;
    }

    /// <inheritdoc />
    protected override T GetValueInternal(IDynamicValueContext a_context) {
      return default(T);
    }

    #endregion
  }
}
