/*
 * Base resolver services: the dependency map of SDO nodes with their descriptions, the VTS formula
 * analyzer, and the data-space catalog. Both the runtime and the full resolvers extend it.
 */
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Dependencies;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoStageZeroResolver
{
  DependencyMap<SdoNode, SdoNodeDescription> DependencyMap { get; }

  VtsFormulaAnalyzer FormulaAnalyzer { get; }

  ISdoSpaceCatalog SpaceCatalog { get; }
}
