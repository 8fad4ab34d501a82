/*
 * Turns a component's DTO into canonical forms and groups those forms into similarity groups.
 * ComponentType names the component it handles, and FindSimilar takes a cancellation token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoCanonicalComparer
{
  Type ComponentType { get; }

  IEnumerable<ISdoCanonicalForm> LoadCanonical(ISdoMetaContext meta, object dto, string fileName);

  IEnumerable<AggregateSimilarityGroup> FindSimilar(IEnumerable<ISdoCanonicalForm> items, CancellationToken cancellationToken);
}
