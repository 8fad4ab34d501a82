/*
 * Builds the runtime for a target aggregate in stages: it derives an execution plan, loads each
 * storage entry the plan refers to, reloads every aggregate to check it still matches its stored
 * description, merges the generated schema into the input schema at the mount point, and creates
 * one runner per plan step. TryBuild runs these stages in order and stops at the first stage that
 * leaves entries in BuildSchemaContext.Errors, returning null. Loading goes through a
 * DataSpaceUpdatingContext that keeps one working schema per data space, so outputs of earlier
 * steps become visible to later ones. CreateRunner and LoadValidOrNull work on single aggregates
 * and throw when storage cannot be loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    public class SdoRuntimeBuilder : IRuntimeBuilder
    {
        private readonly IAggregateDescriptionSource _aggregates;
        private readonly Func<string, IDataSpace> _sdoSpaces;
        private readonly ITransformationLoader _sdoLoader;
        /// <summary>
        /// Keyed by each factory's ComponentType; ToDictionary throws if two factories report the
        /// same type.
        /// </summary>
        private readonly IReadOnlyDictionary<Type, ISdoRtFactory> _runtimes;
        public SdoRuntimeBuilder(IAggregateDescriptionSource aggregates, Func<string, IDataSpace> sdoSpaces, ITransformationLoader sdoLoader, IEnumerable<ISdoRtFactory> runtimes)
        {
            _aggregates = aggregates;
            _sdoSpaces = sdoSpaces;
            _sdoLoader = sdoLoader;
            _runtimes = runtimes.ToDictionary(i => i.ComponentType);
        }

        /// <summary>
        /// Build the SDO from the specified files.
        /// </summary>
        public SdoRuntimeContext TryBuild(BuildSchemaContext buildContext, ISdoExecutionHost host)
        {
            //Build the plan for SDO aggregates collection
            var executionPlan = TryBuildPlan(buildContext.AggregateId, out var error);
            
            // TryBuildPlan sets error whenever it returns null, so the error list has exactly one
            // entry here.
            if (executionPlan == null)
            {
                buildContext.Errors = new[] {error};
                return null;
            }
            //***************************
            // Load all SDOs from persistence storage
            //***************************
            var byStorageIdDto = executionPlan.All.Select(i => i.StorageId).Distinct()
                .ToDictionary(i => i, i => _sdoLoader.LoadOrNull(i));

            // Each storage id that failed to load is named by the first plan aggregate using it,
            // so a shared storage entry yields one message rather than one per aggregate.
            buildContext.Errors = byStorageIdDto.Where(i=> i.Value == null)
                .Select(i =>  executionPlan.All.First(j=> j.StorageId == i.Key).Name).Select(i => Lang.SdoRuntimeStorageLoad.Replace("%storage%", i.ToString())).ToList();

            if (buildContext.Errors.Count > 0)
                return null;
            // LoadFromDefinitions is a lazy iterator; ToList forces every step to load, and to
            // update the shared working schemas, before the results are compared.
            var loadedAggregates = LoadFromDefinitions(buildContext.AggregateId.DataSpace, executionPlan, byStorageIdDto)
                .ToList();
            // Plan descriptions are checked against the freshly loaded aggregate data to catch
            // files that changed since their descriptions were stored.
            var differenceErrors = FindDescriptionDifferences(executionPlan.All, 
                loadedAggregates.SelectMany(i=>i.Value)).ToList();
            // Load messages and description differences are merged; any entry at all aborts the
            // build.
            buildContext.Errors = loadedAggregates.SelectMany(i => i.Informations)
                .Concat(differenceErrors).ToList();
     
            if (buildContext.Errors.Count > 0)
                return null;
        

            //Build SDO schema
            TryBuildExecutionSchema(executionPlan, buildContext);
            // ReturnValue is the frozen input schema after the merge, or null when schema building
            // failed, so it is read but only used once the error check passes.
            var sdoRoot = buildContext.ReturnValue;
            if (buildContext.Errors.Count > 0)
                return null;
            // TryBuildExecutionSchema has already confirmed that the mount point resolves to a
            // RecordSpec.
            var stateRoot = buildContext.InputSchema.ResolveRecord(buildContext.MountPoint);
            //***************************
            // Build SDO runtime
            //***************************
            var ret = new SdoRuntimeContext()
            {
                Schema = sdoRoot.Freeze(),
                SdoRoot = stateRoot,
                RootResolver = new PathResolver(buildContext.InputSchema, buildContext.MountPoint)
            };
            // A single processing context is shared by the runners of every step.
            var context = new ProcessingContext();
            // ToList runs inside the using block so that every runner is created while the state
            // root is pinned; a deferred Select would run after the pin is released.
            using (var pinned = stateRoot.Pin())
                ret.Steps = executionPlan.Layers.SelectMany(i => i.ParallelSteps)
                    .Select(i => BuildRuntimeStep(i, host, pinned, context, byStorageIdDto[i.Sdo.StorageId].Value)).ToList();


            return ret;
        }

        /// <summary>
        /// Creates a runner for one aggregate, passing its description as the only aggregate and
        /// its own file as the step file.
        /// </summary>
        public ISdoRunner CreateRunner(AggregateGlobalId id, ISdoExecutionHost host, RecordSpec inputRecord, RecordSpec outputRecord, 
            ICurrentProcessingContext context)
        {
            var descr = _aggregates.Read(id);
            var dto = _sdoLoader.LoadOrNull(descr.StorageId);
            if(dto == null)
                throw new InvalidOperationException($"Unable to load aggregate from storage {descr.StorageId}");
            var runContext = new SdoRunnerContext(dto.Value, host, inputRecord, outputRecord, new[] {descr}, descr.File, context);
            return GetRuntime(dto.Value.GetType()).CreateRunner(runContext);
        }

        /// <summary>
        /// Yields messages in two passes: first for descriptions with no loaded counterpart, then
        /// for those whose loaded data differs. For example, descriptions {A, B, C} against loaded
        /// {A, B'} give a missing message for C, then a desynchronized message for B. Duplicate ids
        /// among the loaded data make ToDictionary throw.
        /// </summary>
        private static IEnumerable<string> FindDescriptionDifferences(IReadOnlyCollection<AggregateDescription> existing, IEnumerable<IAggregateData> fresh)
        {
            var freshLookup = fresh.ToDictionary(i => i.GlobalUniqueId);
            foreach (var ex in existing.Where(i => !freshLookup.ContainsKey(i.GlobalUniqueId)))
                yield return Lang.SdoRuntimeInvalidSdoFile.Replace("%file%", ex.FileName).Replace("%id%", ex.GlobalUniqueId.ToString());
            foreach (var ex in existing.Where(i => freshLookup.ContainsKey(i.GlobalUniqueId) && !i.IsSameAs(freshLookup[i.GlobalUniqueId])))
            {
                // All difference lines for one aggregate go into a single message, separated by
                // newlines.
                var diff = string.Join(Environment.NewLine, ex.DescribeDifferences(freshLookup[ex.GlobalUniqueId]));

                yield return Lang.SdoRuntimeAggregateDesynchronized.Replace("%file%", ex.FileName).Replace("%id%", ex.GlobalUniqueId.ToString())
                    .Replace("%errors%", diff);
            }
        }

        /// <summary>
        /// Walks the plan steps layer by layer. Each step loads only its own aggregates through an
        /// isolated context, then writes their outputs into the working schema of their data space,
        /// so a later step's load sees fields produced by earlier steps.
        /// </summary>
        private IEnumerable<InfoData<List<IAggregateData>>> LoadFromDefinitions(string dataSpaceName, ExecutionPlan plan
            , IReadOnlyDictionary<object, RuntimeTransformationDescription> byStorageIdDto)
        {
            var loadContext = new DataSpaceUpdatingContext(_sdoSpaces);
            foreach (var tran in plan.Layers.SelectMany(i => i.ParallelSteps))
            {
                var dto = byStorageIdDto[tran.Sdo.StorageId];
                var toLoad = tran.Aggregates.Select(i => i.GlobalUniqueId).ToHashSet();
                var loaded = GetRuntime(dto.Value.GetType()).LoadValid(dto.Value, dto.Meta, 
                    
                    loadContext.CreateIsolatedContext(tran.Sdo.FileName, toLoad));
                // The factory may return more aggregates than were requested; only those the step
                // asked for are kept and published.
                var ret = loaded.Value.Where(i => toLoad.Contains(i.GlobalUniqueId)).ToList();

                foreach (var aggregateData in ret)
                {
                    loadContext.UpdateDataSpace(aggregateData.GlobalUniqueId.DataSpace, aggregateData);
                }

                // WithValue keeps the messages from LoadValid but carries the filtered list.
                yield return loaded.WithValue(ret);
            }
        }

        /// <summary>
        /// Loads one aggregate during another load; a missing description returns the
        /// missing-aggregate message, while an unloadable storage entry throws.
        /// </summary>
        public InfoData<IAggregateData> LoadValidOrNull(AggregateGlobalId id, ILoadContext context)
        {
            var aggregate = _aggregates.ReadOrNull(id);
            if (aggregate == null)
                return InfoData.FromValue<IAggregateData>(Lang.SdoRuntimeAggregrateMissing);
            var dto = _sdoLoader.LoadOrNull(aggregate.StorageId);
            if(dto == null)
                throw new InvalidOperationException($"Unable to load aggregate from storage {aggregate.StorageId}");

            // The cast requires a context created by DataSpaceUpdatingContext (any other
            // ILoadContext throws InvalidCastException); reusing its parent means this load sees
            // the working schemas already updated by earlier steps.
            var updateCtx = ((SingleEntryLoadContext) context).Parent;
            var transLoaded = GetRuntime(dto.Value.GetType()).LoadValid(dto.Value, dto.Meta, 
                updateCtx.CreateIsolatedContext(aggregate.FileName, new[] {id}));
            // Null when the factory did not produce the requested id.
            var ret = transLoaded.Value.FirstOrDefault(i => i.GlobalUniqueId == id);

            return transLoaded.WithValue<IAggregateData>(ret);
        }

        /// <summary>
        /// Input and output records are resolved from the pinned root. The output resolver starts
        /// at the input element and follows the output path taken relative to the input path from
        /// PathFrom.
        /// </summary>
        private RuntimeStep BuildRuntimeStep(ExecutionPlanStep stepPlan, ISdoExecutionHost host, BaseSchemaObject sdoRoot, ICurrentProcessingContext context, object dto)
        {
            var inputData = sdoRoot.ResolveRecord(new SchemaPath(stepPlan.Sdo.InputDataPath));
            var outputData = sdoRoot.ResolveRecord(new SchemaPath(stepPlan.Sdo.OutputPath));
            var runtime = GetRuntime(dto.GetType());
            var ctx = new SdoRunnerContext(dto, host, inputData, outputData, stepPlan.Aggregates, stepPlan.Sdo, context);
            var inPath = new SchemaPath(stepPlan.Sdo.InputDataPath);
            try

            {
                var ret = new RuntimeStep()
                {
                    InputDataResolver = new PathResolver(sdoRoot, inPath),
                    OutputResolver = new PathResolver(sdoRoot.ResolveElement(inPath), new SchemaPath(stepPlan.Sdo.OutputPath).PathFrom(inPath)),
                    HandlesMultiRecords = runtime.HandlesMultiRecords,
                    Runner = runtime.CreateRunner(ctx)
                };
                return ret;
            }
            catch (Exception e)
            {
                // Any failure while resolving or creating the runner is wrapped with the step's
                // file name.
                throw new InvalidOperationException($"SDO initialization error {stepPlan.Sdo.FileName}.", e);
            }
        }

        /// <summary>
        /// Lookup is by exact runtime type, so a subclass of a registered component type finds no
        /// factory.
        /// </summary>
        private ISdoRtFactory GetRuntime(Type type)
        {
            var ret = _runtimes.GetIfPresent(type);
            if (ret == null)
                throw new InvalidOperationException($"SDO {type} does not have an {nameof(ISdoRtFactory)} inteface implementation.");
            return ret;
        }

        /// <summary>
        /// Build the plan for the SDO processing.
        /// </summary>
        private ExecutionPlan TryBuildPlan(AggregateGlobalId aggregateId, out string error)
        {
            // A missing target description is reported as an error string, not an exception.
            var targetAggregate = _aggregates.ReadOrNull(aggregateId);
            if (targetAggregate != null)
            {
                return AggregateExecutionAnalyzer.ExecutionPlanOrNull(targetAggregate, out error);
            }

            error = Lang.SdoRuntimeBuildPlanAggregateMissing.Replace("%path%", aggregateId.FullPath.ToString()).Replace("%space%", aggregateId.DataSpace);
            return null;
        }


        /// <summary>
        /// Resets the error fields, checks the mount point, builds the aggregate schema against the
        /// data space schema, diffs it with the state record, optionally annotates descriptions,
        /// then inserts the result into the state and freezes the input schema into ReturnValue.
        /// </summary>
        private void TryBuildExecutionSchema(ExecutionPlan executionPlan, BuildSchemaContext buildSchemaContext)
        {
            if (executionPlan == null)
                throw new ArgumentNullException(nameof(executionPlan));
            buildSchemaContext.FullErrors = null;
            //input schema + mount point = state RecordSpec
            buildSchemaContext.Errors = Array.Empty<string>();

            // Null both when the mount point does not resolve and when it resolves to something
            // other than a record.
            var state = buildSchemaContext.InputSchema.TryResolveElement(buildSchemaContext.MountPoint) as RecordSpec;
            if (state == null)
            {
                buildSchemaContext.Errors = new[]
                {
                    Lang.SdoRuntimeInvalidMountPoint.Replace("%mount%", buildSchemaContext.MountPoint.ToString())
                };
                buildSchemaContext.ReturnValue = null;
                
                return;
            }
            var rootSpace = _sdoSpaces(buildSchemaContext.AggregateId.DataSpace);
            var schemaSpec = rootSpace.LoadSchema();
            var sdoSchema = AggregateSchemaBuilder.BuildSchemaOrNull(executionPlan.All,schemaSpec, out var errors);
            // When schema building succeeds, these errors are replaced by the diff results below.
            buildSchemaContext.Errors = errors;
            if (sdoSchema == null)
            {
                buildSchemaContext.ReturnValue = null;
                return;
            }

            // Internal technical elements are ignored; a target element is compared only when a
            // source element exists or it carries an SdoInputAnnotation.
            buildSchemaContext.FullErrors = SchemaDifference.DiffWith(state, sdoSchema, e =>
                !e.IsInternalTechnical, (target, source) => !target.IsInternalTechnical && (source != null || target.HasAnnotation<SdoInputAnnotation>()));

            // Diff errors are reported but do not stop the insert below; TryBuild checks Errors
            // afterwards.
            buildSchemaContext.Errors = buildSchemaContext.FullErrors.ErrsToString().ToList();
        
            // Suffixes are appended in the order ContentHash, ModifyDate, FileName; with only hash
            // and file enabled, a description "x" becomes "x ContentHash(h) FileName(f)".
            if(buildSchemaContext.Describe_ContentHash)
                sdoSchema.DFS(AppendDescription(a => a.ContentHash, nameof(SdoVersionStorageInfo.ContentHash)));
            // The invariant culture keeps the stamp stable across machines; a null ModifyDate
            // gives "ModifyDate()".
            if(buildSchemaContext.Describe_LastModifiedDtm)
                sdoSchema.DFS(AppendDescription(a => a.ModifyDate?.ToString("yyyyMMddHHmmss.fff", System.Globalization.CultureInfo.InvariantCulture), nameof(SdoVersionStorageInfo.ModifyDate)));
            if(buildSchemaContext.Describe_FileName)
                sdoSchema.DFS(AppendDescription(a => a.FileName, nameof(SdoVersionStorageInfo.FileName)));
           
            // Insertion happens after the diff, so the diff compares the state as it was before
            // the generated elements were added.
            state.InsertElementsFrom(sdoSchema);

            
            // Set runtime info on nodes from SDO elements - mostly for project builder for inputs
            buildSchemaContext.InputSchema.SetRuntimeRecursive();
            buildSchemaContext.ReturnValue = buildSchemaContext.InputSchema.Freeze();
        }

        /// <summary>
        /// Nodes without a file annotation are left unchanged; an empty or missing description gets
        /// the suffix with no leading space.
        /// </summary>
        private Action<BaseSchemaObject> AppendDescription(Func<SdoVersionStorageInfo, string> dataGetter, string prefix)
        {
            return schemaObject =>
            {
                var annot = schemaObject.GetAnnotation<SdoFileAnnotation>();
                if (annot?.File == null)
                    return;
                var descr = schemaObject.GetAnnotation<ADescription>();
                var newDescr = (descr?.Value ?? "") + (string.IsNullOrEmpty(descr?.Value) ? "" : " ") +
                               prefix + "(" + dataGetter(annot.File) + ")";
                
                if (descr != null)
                    descr.Value = newDescr;
                else
                    schemaObject.SetAnnotation(new ADescription(newDescr));
            };
        }

        /// <summary>
        /// Runs the plan and schema stages only, without loading storage entries or creating
        /// runners.
        /// </summary>
        public RecordSpec BuildSchemaOrNull(BuildSchemaContext context)
        {
            ExecutionPlan executionPlan = TryBuildPlan(context.AggregateId, out var error);

        
            if (executionPlan != null)
            {
                TryBuildExecutionSchema(executionPlan, context);
                return context.ReturnValue; 
            }
            context.FullErrors = null;
            context.Errors = new[] { error };
            return null;
        }
        
        /// <summary>
        /// Keeps one working schema per data space name, created on first use from a Clone of the
        /// loaded schema, so outputs added during loading go into the working schema.
        /// </summary>
        private class DataSpaceUpdatingContext : ProcessingContext
        {
            private readonly Func<string, IDataSpace> _dataSpaceLoader;
            private readonly Dictionary<string, WorkingDataSpace> _workingSchemas 
                = new Dictionary<string, WorkingDataSpace>();
            public DataSpaceUpdatingContext(Func<string, IDataSpace> dataSpaceLoader)
            {
                _dataSpaceLoader = dataSpaceLoader;
            }

            /// <summary>
            /// The data space is taken from the first requested aggregate only; an empty collection
            /// makes First throw.
            /// </summary>
            public ILoadContext CreateIsolatedContext(string fileName, IReadOnlyCollection<AggregateGlobalId> aggregates)
            {
                var ws = _workingSchemas
                    .GetOrAdd(aggregates.First().DataSpace, LoadDataSpace);

                return new SingleEntryLoadContext()
                {
                    FileName = fileName,
                    RequestedAggregates = aggregates,
                    Schema = ws.Schema.Unwrap(),
                    ExpressionProvider = ws.DataSpace.ExpressionProvider,
                    Parent = this
                };
            }


            public void UpdateDataSpace(string dataSpaceName, IAggregateData aggregate)
            {
                // Throws KeyNotFoundException if no isolated context was ever created for this
                // name. Callers pass the aggregate's own space name.
                var schema = _workingSchemas[dataSpaceName];
                    
                foreach (var output in aggregate.Outputs)
                {
                    // Each output becomes a field keyed by the aggregate's id, added or replaced
                    // under the aggregate's OutputPath.
                    schema.Schema.AddOrUpdateField(output.ToField(aggregate.GlobalUniqueId), aggregate.OutputPath);
                }
            }

            private WorkingDataSpace LoadDataSpace(string dataSpace)
            {
                var ds = _dataSpaceLoader(dataSpace);
                return new WorkingDataSpace()
                {
                    Schema = new WorkingSchema(ds.LoadSchema().Clone()),
                    DataSpace = ds
                };
            }
            
            private class WorkingDataSpace
            {
                public IDataSpace DataSpace { get; set; }

                public WorkingSchema Schema { get; set; }
            }
            
        }
        
        
        /// <summary>
        /// Carries one file's load request; Parent links back to the shared context used by
        /// LoadValidOrNull and exposed as the processing context.
        /// </summary>
        private class SingleEntryLoadContext : ILoadContext
        {
            public string FileName { get; set; }
            public SchemaSpec Schema { get; set; }
            public IExpressionGroupProvider ExpressionProvider { get; set; }
            public IReadOnlyCollection<AggregateGlobalId> RequestedAggregates { get; set; }
            public DataSpaceUpdatingContext Parent { get; set; }

            public ICurrentProcessingContext ProcessingContext => Parent;
        }
    }
}
