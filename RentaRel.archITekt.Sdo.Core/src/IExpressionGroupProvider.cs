/*
 * Fills an existing VTS2 ExpressionGroup instead of returning a new one.
 */
using VTS2.Base.Expression;

namespace RentaRel.archITekt.Sdo.Core;

public interface IExpressionGroupProvider
{
  void FillExisting(ExpressionGroup group);
}
