/*
 * Lets an aggregate list delegate UI actions to its host: showing dependencies or details, opening
 * an item by Guid asynchronously, and dispatching actions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels;

/// <summary>
/// TModel is contravariant (in), so an implementation written for a base holder type also serves
/// lists of derived models.
/// </summary>
public interface ISdoListInteraction<in TModel> where TModel : IAggregateHolder
{
  void ShowDependencies(IEnumerable<AggregateDescription> items);

  void ShowDetails(TModel model);

  Task Open(Guid id, CancellationToken token);

  void Dispatch(Action action);
}
