/*
 * Builds the whole sdo service graph from a set of options in one call and returns the pieces
 * callers need. Aggregate descriptions flow from file-backed libraries into combined sources,
 * which feed the space catalog, mappings, group libraries and dependency map. Services are handed
 * out through three successively richer Resolver objects, so user-supplied factories and type
 * definitions only see what has already been built when they run. A proxy lets runtime factories
 * hold a runtime builder before the real builder exists; the real builder is assigned only after
 * those factories are created.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.Blocks;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using RentaRel.archITekt.Sdo.Core.Services;
using RentaRel.archITekt.Sdo.Core.Transformations.External;
using Mappings = RentaRel.archITekt.Sdo.Core.Transformations.Mappings.Mappings;
using AggregatePhysicalGroupLibrary = RentaRel.archITekt.Sdo.Core.AggregateGroups.AggregatePhysicalGroupLibrary;
using AggregateVirtualGroupLibrary = RentaRel.archITekt.Sdo.Core.AggregateGroups.AggregateVirtualGroupLibrary;
using RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Api;

namespace RentaRel.archITekt.Sdo.Core;

public static class SdoSystem
{
    /// <summary>
    /// SdoTransformation, SdoDataSpace and SdoGroup are passed as the first argument to the file
    /// provider factory in Create to pick the files for the aggregate library, the space catalog
    /// and the virtual group library.
    /// </summary>
    public const string SdoGroup = "sdogroup";
    public const string SdoList = "sdolist";
    public const string SdoTransformation = "sdo";
    public const string SdoDataSpace = "dataspace";

    public static SdoSystemData Create(SdoSystemOptions options)
    {
        var files = options.Files;
        var library = new AggregateLibrary(files.Invoke(SdoTransformation, null), options.FileWatch);

        // The file-based library is appended after any external aggregate sources, so external
        // ones come first in the combined source.
        var descriptionSource =
            CombinedAggregateSource.CombineFileBased(
                options.ExternalAggregates.Concat(new[] { library }).ToArray());

        var spaceCatalog = new SdoSpaceCatalog(descriptionSource, options.FileWatch, files.Invoke(SdoDataSpace, "/"));

        var formulaAnalyzer = new VtsFormulaAnalyzer();
        var mapInPlace = new MapInPlace(new DataSpaceAgnosticMappingHost());
        var schemaOperationsAnalyzer = new SchemaOperationsAnalyzer(formulaAnalyzer, mapInPlace);
        var mappings = new Mappings(descriptionSource, schemaOperationsAnalyzer, spaceCatalog);

        var physicalGroupLibrary = new AggregatePhysicalGroupLibrary(descriptionSource, options.FileWatch);

        var virtualGroupLibrary =
            new AggregateVirtualGroupLibrary(physicalGroupLibrary, options.FileWatch, descriptionSource, files.Invoke(SdoGroup, null));

        // Unlike descriptionSource, this source also includes the physical and virtual group
        // libraries; it is started only when the combined result implements IAsyncSource,
        // otherwise nothing is started here.
        var allAggregates =
            CombinedAggregateSource.Combine(new IAggregateDescriptionSource[]
            {
                descriptionSource,
                physicalGroupLibrary, virtualGroupLibrary,
            });

        (allAggregates as IAsyncSource)?.StartProcessing();

        // The node extractor is given descriptionSource, not allAggregates, so the group libraries
        // are not passed to it.
        var dependencyMap = new DependencyMap<SdoNode, SdoNodeDescription>(
            new SdoNodeExtractor(descriptionSource, new DataSpaceAnalyzer(spaceCatalog)));

        // A second formula analyzer instance: this one goes into every Resolver stage, while
        // formulaAnalyzer above serves schema operations and decision table analysis.
        var vrgsFormulaAnalyzer = new VtsFormulaAnalyzer();

        // Stage zero holds only the dependency map, formula analyzer and space catalog; it is
        // handed to the DataInteraction and UserMapper factories, so through it those factories
        // see null for every later service.
        var stageZero = new Resolver
        {
            DependencyMap = dependencyMap,
            FormulaAnalyzer = vrgsFormulaAnalyzer,
            SpaceCatalog = spaceCatalog
        };

        var decisionTableAnalysis = new TableAnalysis(formulaAnalyzer);
        var schemaProvidingTableAnalyzer = new SchemaProvidingTableAnalyzer(spaceCatalog, decisionTableAnalysis);

        var sdoLoader =
            new DataSpaces.TransformationLoader(files.Invoke("*.*", null));

        // Loaders from options are placed before the file-based loader in the composite.
        var terLoader =
            new CompositeTransformationLoader(options.AdditionalLoaders.Concat(new[] { sdoLoader })
                .ToArray());

        // The real builder cannot be created yet: it needs sdoFactory, which is built from
        // stageFirst, which in turn needs a runtime builder. The proxy breaks this cycle and is
        // filled in once the builder exists.
        var runtimeBuilderProxy = new RuntimeBuilderProxy();

        var dataInteraction = options.DataInteraction.Invoke(stageZero);

        // Stage one adds data interaction, table analysis, mappings, map-in-place and the runtime
        // builder proxy; each sdo type definition builds its runtime factory from it.
        var stageFirst = new Resolver
        {
            DependencyMap = dependencyMap,
            FormulaAnalyzer = vrgsFormulaAnalyzer,
            SpaceCatalog = spaceCatalog,
            DataInteraction = dataInteraction,
            TableAnalysis = decisionTableAnalysis,
            Mappings = mappings,
            MapInPlace = mapInPlace,
            RuntimeBuilder = runtimeBuilderProxy
        };

        var sdoRuntimeFactoryRegistry = new SdoTypeRegistry(options.SdoTypes);

        // Runtime factories follow the registry's order, and external runner factories from
        // options are appended after them.
        var sdoFactory = new List<ISdoRtFactory>(sdoRuntimeFactoryRegistry.All
            .Select(i => i.BuildRuntimeFactory(stageFirst)));

        sdoFactory.AddRange(options.AdditionalRunners.Select(r => new ExternalSdoRunnerFactory(r)));

        var runtimeBuilder = new Blocks.SdoRuntimeBuilder(allAggregates, spaceCatalog.Get,
            terLoader, sdoFactory);

        // Must happen before any runner is created or loaded through the proxy; until then its
        // Builder is null and a call on it throws NullReferenceException.
        runtimeBuilderProxy.Builder = runtimeBuilder;

        var decisionTableAnalyzers = new[]
        {
            new DecisionTableCanonicalComparer(decisionTableAnalysis,
                spaceCatalog)
        };

        var aggregateComparer = new SimilarAggregatesFinder(terLoader, decisionTableAnalyzers);

        // Like DataInteraction, the user mapper factory sees only stage zero.
        var userMapper = options.UserMapper.Invoke(stageZero);

        // Stage two is the complete resolver: it adds schema table analysis, saver, chain
        // analyzer, the combined description source, similarity finder and user mapping. It is the
        // one given to the materializer and returned to callers.
        var stageSecond = new Resolver
        {
            DependencyMap = dependencyMap,
            FormulaAnalyzer = vrgsFormulaAnalyzer,
            SpaceCatalog = spaceCatalog,
            DataInteraction = dataInteraction,
            TableAnalysis = decisionTableAnalysis,
            SchemaTableAnalysis = schemaProvidingTableAnalyzer,
            Mappings = mappings,
            MapInPlace = mapInPlace,
            RuntimeBuilder = runtimeBuilderProxy,
            Saver = new SdoSaver(sdoRuntimeFactoryRegistry),
            ChainAnalyzer = new AggregateChainAnalyzer(dependencyMap),
            DescriptionSource = allAggregates,
            SimilaritiesFinder = aggregateComparer,
            UserMapping = userMapper
        };

        var materializer = new ModelMaterializer(sdoRuntimeFactoryRegistry, stageSecond);

        // ModelTypes lists each registered type definition's model type in registry order, copied
        // into a list when Create runs.
        return new SdoSystemData
        {
            PhysicalAggregates = descriptionSource,
            AllAggregates = allAggregates,
            Resolver = stageSecond,
            RuntimeBuilder = runtimeBuilder,
            Materializer = materializer,
            ModelTypes = sdoRuntimeFactoryRegistry.All.Select(i => i.ModelType).ToList()
        };
    }

    /// <summary>
    /// Single implementation behind all three resolver interfaces; setters are internal so only
    /// this assembly fills it, and each stage instance leaves the properties it does not set as
    /// null.
    /// </summary>
    private class Resolver : ISdoResolver, ISdoRuntimeResolver, ISdoStageZeroResolver
    {
        public IDataInteraction DataInteraction { get; internal set; }

        public TableAnalysis TableAnalysis { get; internal set; }

        #region ISdoResolver Members

        public Mappings Mappings { get; internal set; }
        public MapInPlace MapInPlace { get; internal set; }

        public IRuntimeBuilder RuntimeBuilder { get; internal set; }

        public DependencyMap<SdoNode, SdoNodeDescription> DependencyMap { get; internal set; }
        public VtsFormulaAnalyzer FormulaAnalyzer { get; internal set; }
        public ISdoSpaceCatalog SpaceCatalog { get; internal set; }
        public SdoSaver Saver { get; internal set; }
        public AggregateChainAnalyzer ChainAnalyzer { get; internal set; }
        public IAggregateDescriptionSource DescriptionSource { get; internal set; }
        public IUserIdMapper UserMapping { get; internal set; }
        public SimilarAggregatesFinder SimilaritiesFinder { get; internal set; }

        public SchemaProvidingTableAnalyzer SchemaTableAnalysis { get; internal set; }

        #endregion
    }
}


/// <summary>
/// Forwards each call to Builder, which is assigned after construction in Create.
/// </summary>
class RuntimeBuilderProxy : IRuntimeBuilder
{
    public Blocks.SdoRuntimeBuilder Builder { get; set; }

    public ISdoRunner CreateRunner(AggregateGlobalId id, ISdoExecutionHost host, VTS2.Base.Data.RecordSpec inputRecord,
        VTS2.Base.Data.RecordSpec outputRecord, ICurrentProcessingContext context)
    {
        return Builder.CreateRunner(id, host, inputRecord, outputRecord, context);
    }

    public InfoData<IAggregateData> LoadValidOrNull(AggregateGlobalId id, ILoadContext context)
    {
        return Builder.LoadValidOrNull(id, context);
    }
}
