/*
 * Bundles what one aggregate's runner needs: the shared execution context, the output name it
 * writes, and its formulas prepared for execution.
 */
using System.Collections.Generic;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
  internal class AggregateRunnerParameters
  {
    public SdoContext Context { get; set; }

    public string OutputName { get; set; }

    public IReadOnlyCollection<RuntimeReadyFormula> Formulas { get; set; }
  }
}
