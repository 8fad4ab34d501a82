// Stands in for VTS2.Base.Expression.CustomCode.ICustomCodeFactory, a named source of custom code (.NET functions)
// for VTS2 expressions.
namespace VTS2.Base.Expression.CustomCode {
  /// <summary>
  /// Gives the functions a custom code name stands for.
  /// </summary>
  public interface ICustomCodeFactory {
  }
}
