/*
 * Bundles the inputs for loading aggregates from a file: the schema and expressions to resolve
 * against, which aggregate ids are requested, and a shared processing context.
 */
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core;

public interface ILoadContext
{
  string FileName { get; }

  SchemaSpec Schema { get; }

  IExpressionGroupProvider ExpressionProvider { get; }

  IReadOnlyCollection<AggregateGlobalId> RequestedAggregates { get; }

  ICurrentProcessingContext ProcessingContext { get; }
}
