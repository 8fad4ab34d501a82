namespace RentaRel.Framework.Formula.Impl.ReturnType {
  /// <summary>
  /// Names the return type of formula nodes that give a <see cref="bool"/>.
  /// </summary>
  public sealed class BoolReturnType {
  }
}
