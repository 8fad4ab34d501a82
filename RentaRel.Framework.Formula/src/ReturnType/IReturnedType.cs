namespace RentaRel.Framework.Formula.ReturnType {
  /// <summary>
  /// A value a formula returned.
  /// </summary>
  public interface IReturnedType {
    object Value { get; }

    /// <summary>
    /// Whether the formula returned no value.
    /// </summary>
    bool IsNull();
  }
}
