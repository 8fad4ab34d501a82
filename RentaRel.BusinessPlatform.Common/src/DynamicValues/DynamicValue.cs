using System;
using System.Collections;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A value of a definition that is worked out when it is read (e.g. from the user's roles or a
  /// formula), in the context of the reader.
  /// </summary>
  [Serializable]
  public abstract class DynamicValue<T> {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DynamicValue{T}"/> class.
    /// </summary>
    protected DynamicValue() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="DynamicValue{T}"/> class from a parameter
    /// dictionary; derived values read their own parameters from it.
    /// </summary>
    protected DynamicValue(IDictionary a_params) { }

    #endregion

    #region Methods

    /// <summary>
    /// Works out the value in the given context.
    /// </summary>
    public T GetValue(IDynamicValueContext a_context) {
      return GetValueInternal(a_context);
    }

    /// <summary>
    /// Tells whether the value is empty (gives no value of its own).
    /// </summary>
    public virtual bool IsNullOrEmpty() {
      return false;
    }

    /// <summary>
    /// Works out the value.
    /// </summary>
    protected abstract T GetValueInternal(IDynamicValueContext a_context);

    #endregion
  }
}
