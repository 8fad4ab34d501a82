/*
 * Aggregate description source that never has content: reads return an empty sequence or null, and
 * disposing does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Analysis
{
  public class EmptyAggregateDescriptionSource : IAggregateDescriptionSource
  {
    public Task<IEnumerable<AggregateDescription>> ReadAllAsync()
    {
      return Task.FromResult<IEnumerable<AggregateDescription>>(Enumerable.Empty<AggregateDescription>());
    }

    public IEnumerable<AggregateDescription> ReadAll()
    {
      return Enumerable.Empty<AggregateDescription>();
    }

    public AggregateDescription ReadOrNull(AggregateGlobalId id)
    {
      return null;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Handlers are ignored on add and remove, since no aggregate ever changes or disappears, so
    /// subscribers are never called.
    /// </summary>
    event EventHandler<Api.EventArgs<AggregateDescription>> IAggregateDescriptionSource.AggregateChanged
    {
      add {}
      remove { }
    }

    event EventHandler<Api.EventArgs<AggregateDescription>> IAggregateDescriptionSource.AggregateRemoved
    {
      add {}
      remove { }
    }
  }
}
