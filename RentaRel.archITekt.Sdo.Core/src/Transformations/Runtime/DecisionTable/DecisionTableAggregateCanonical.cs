/*
 * Pairs a decision-table aggregate's global id with the canonical forms of its analyzed formulas,
 * one string per formula, so aggregates can be compared.
 */
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api.Aggregates;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
  public class DecisionTableAggregateCanonical : ISdoCanonicalForm
  {
    public AggregateGlobalId AggregateId { get; set; }

    public IReadOnlyCollection<string> CanonicalForms { get; set; }
  }
}
