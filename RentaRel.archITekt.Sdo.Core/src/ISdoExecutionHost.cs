/*
 * Service provider for execution that also exposes an expression group provider.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoExecutionHost : IServiceProvider
{
  IExpressionGroupProvider Expressions { get; }
}
