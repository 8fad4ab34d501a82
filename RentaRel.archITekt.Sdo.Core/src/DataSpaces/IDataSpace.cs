/*
 * Named data space that adds an expression provider to schema loading and change notification.
 */
namespace RentaRel.archITekt.Sdo.Core.DataSpaces;

public interface IDataSpace : IDataSpaceSource
{
  string Name { get; }

  IExpressionGroupProvider ExpressionProvider { get; }
}
