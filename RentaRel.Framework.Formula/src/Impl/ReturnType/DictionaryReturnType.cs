namespace RentaRel.Framework.Formula.Impl.ReturnType {
  /// <summary>
  /// The return type of formulas giving a dictionary entry (by its id).
  /// </summary>
  public sealed class DictionaryReturnType {
  }
}
