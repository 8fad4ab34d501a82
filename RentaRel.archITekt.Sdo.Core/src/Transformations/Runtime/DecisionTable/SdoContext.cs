/*
 * Carries the execution host and the input and output record schemas that all aggregates of one
 * runner share.
 */
using VTS2.Base.Data;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
  internal class SdoContext
  {
    public ISdoExecutionHost Host { get; set; }

    public RecordSpec InputSchema { get; set; }

    public RecordSpec OutputSchema { get; set; }
  }
}
