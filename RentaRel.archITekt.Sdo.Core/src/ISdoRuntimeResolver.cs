/*
 * Extends the stage-zero services with what execution needs: data interaction, table analysis,
 * mappings, map-in-place and the runtime builder. The full ISdoResolver builds on it.
 */
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoRuntimeResolver : ISdoStageZeroResolver
{
  IDataInteraction DataInteraction { get; }

  TableAnalysis TableAnalysis { get; }

  Transformations.Mappings.Mappings Mappings { get; }

  MapInPlace MapInPlace { get; }

  IRuntimeBuilder RuntimeBuilder { get; }
}
