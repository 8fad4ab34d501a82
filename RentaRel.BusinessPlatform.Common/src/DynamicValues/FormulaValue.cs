using System;
using System.Collections;
using RentaRel.Framework.Formula;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// A value calculated by a formula, with the configuration of the formula context it is read in
  /// (an empty configuration in any other context).
  /// </summary>
  [Serializable]
  public abstract class FormulaValue<T, TReturnType> : DynamicValue<T> {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="FormulaValue{T,TReturnType}"/> class.
    /// </summary>
    protected FormulaValue() { }

    /// <summary>
    /// Initializes a new instance of the <see cref="FormulaValue{T,TReturnType}"/> class from a parameter dictionary.
    /// </summary>
    protected FormulaValue(IDictionary a_params) : base(a_params) { }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the formula.
    /// </summary>
    public virtual FormulaNode<TReturnType> Formula { get; set; }

    #endregion

    #region Overrides of DynamicValue<T>

    /// <inheritdoc />
    protected override T GetValueInternal(IDynamicValueContext a_context) {
      var configuration = (a_context as IFormulaValueContext)?.Configuration ?? new FormulaConfiguration();
      return (T)Formula.CalculateValue(configuration).Value;
    }

    #endregion
  }
}
