/*
 * Anything that exposes an aggregate description; ISdoListInteraction requires its model type to
 * implement this.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;

public interface IAggregateHolder
{
  AggregateDescription Aggregate { get; }
}
