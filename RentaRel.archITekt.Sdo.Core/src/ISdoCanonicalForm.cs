/*
 * Canonical form of an aggregate, identified by its global aggregate id.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoCanonicalForm
{
  AggregateGlobalId AggregateId { get; }
}
