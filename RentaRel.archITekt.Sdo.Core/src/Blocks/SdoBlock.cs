/*
 * Defines a pipeline block that takes records from its input port, reshapes each one with an
 * in-place schema map, and runs a compiled SDO runtime over every root found in the mapped record
 * before passing it to the output port. The runtime is created as a side effect of
 * Output_GetRecordSchema when the package is running. InitProcessingThread and ProcessData throw
 * until that has happened. Each processing thread gets its own SdoBlockThreadData, which holds a
 * mapping runner and an SDO thread runner; the SDO thread runner is started in
 * InitProcessingThread and disposed in EndProcessingThread. At design time the same schema method
 * only builds and checks the output schema, recording errors and a diff.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using VTS2.Base.Data;
using VTS2.Base.Data.Map;
using VTS2.Base.Data.Query;

using VTS2.Core.Blocks;
using VTS2.Core.Links;
using System.Xml.Serialization;
using RentaRel.Framework.ComponentModel;
using VTS2.Base;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Threading.Tasks;
using VTS2.Base.Data.SchemaRT;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Utils;
using RentaRel.Framework.ComponentModel.LocalizedAttributes;

namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    [LocalizedDescription("SdoBlockDescription", typeof(Lang))]
    [DisplayName("SDO")]
    public class SdoBlock : BaseBlock
    {
        [XmlIgnore]
        [PortInfo(PortInfoAttribute.IO.Inport)]
        public LinkPort Input;

        [XmlIgnore]
        [PortInfo(PortInfoAttribute.IO.Outport)]
        public LinkPort Output;

        /// <summary>
        /// Compiled SDO runtime, set only by Output_GetRecordSchema on a running package with no
        /// build errors; Clone clears it unless prototype init data is reused.
        /// </summary>
        private SdoRuntimeContext _runtime;
        /// <summary>
        /// Per-thread state store, created in InitProcessing and indexed by the runtime thread
        /// context.
        /// </summary>
        private ThreadDataStore<SdoBlockThreadData, SdoBlock> _threadData;

        [Browsable(false)]
        public SchemaMapInPlace MapInPlace { get; set; } = new SchemaMapInPlace(new SchemaSpec());

        protected override bool IsInputBlock() => false;
        protected override bool IsOutputBlock() => false;

        [Browsable(false)]
        public SchemaPath RootPath
        {
            get => _rootPath;
            set => ModifyProperty(ref _rootPath, value);
        }
        
        [XmlAttribute]
        [Browsable(false)]
        public string DataSpace
        {
            get => _dataSpace;
            set => ModifyProperty(ref _dataSpace, value);
        }
        
        [XmlAttribute]
        [Browsable(false)]        
        public string Aggregate
        {
            get => _aggregate;
            set => ModifyProperty(ref _aggregate, value);
        }
        
        /// <summary>
        /// Full error diff from the last design-time schema build.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]        
        public SchemaDiff Diff { get; private set; }

        [XmlAttribute]
        [DefaultValue(false)]
        [Category("Description")]
        public bool Describe_ContentHash 
        {
            get => _Describe_ContentHash;
            set => ModifyProperty(ref _Describe_ContentHash, value);
        }
        
        [XmlAttribute]
        [DefaultValue(false)]
        [Category("Description")]
        public bool Describe_LastModifiedDtm 
        {
            get => _Describe_LastModifiedDtm;
            set => ModifyProperty(ref _Describe_LastModifiedDtm, value);
        }
        
        [XmlAttribute]
        [DefaultValue(false)]
        [Category("Description")]
        public bool Describe_FileName
        {
            get => _Describe_FileName;
            set => ModifyProperty(ref _Describe_FileName, value);
        }
        
        /// <summary>
        /// Runs every step of the thread's SDO runner against one root with a ProcessingContext
        /// shared by all steps for that root. A step's input resolver expands the root into input
        /// records, and each input record expands into output records. For example, 2 input records
        /// that each resolve 3 output records mean Execute runs 6 times for that step.
        /// </summary>
        private static void ProcessSdo(DataRecord sdoRoot, SdoBlockThreadData threadData)
        {
            ProcessingContext ctx = new ProcessingContext();
            foreach (RuntimeStepThread step in threadData.SdoRunner.ThreadStepRunners)
            {
                RuntimeStep runtimeStep = step.Step;

                IEnumerable<DataRecord> inputRecords = runtimeStep.InputDataResolver.ResolveRecords(sdoRoot);

                foreach (DataRecord inputRecord in inputRecords)
                {
                    IEnumerable<DataRecord> outputRecords = runtimeStep.OutputResolver.ResolveRecords(inputRecord);

                    foreach (DataRecord outputRecord in outputRecords)
                    {
                        step.ThreadRunner.Execute(inputRecord, outputRecord, ctx);
                    }
                }
            }
        }

        protected override bool ProcessData(LinkPort caller, QueryRecord what, RuntimeThreadContext context)
        {
            // Pulls one record for the query from the upstream link.
            DataRecord rec = Input.Link.GetData(what, context);

            if (rec is null)
            {
                // A null record returns true while the upstream is not at end-of-stream, and false
                // once it is.
                return !Input.IsOtherSideEof(context);
            }

            SdoBlockThreadData threadRunner = _threadData[context];
            
            threadRunner.InputRecord = rec;
            // The mapping reads the input record through the thread data set just above, so that
            // assignment must come first.
            DataRecord mapped = this.MapInPlace.EvalData(threadRunner);
            
            if (_runtime == null)
            {
                throw new InvalidOperationException("Runtime was not initialized.");
            }

            foreach (var sdoRoot in _runtime.RootResolver.ResolveRecords(mapped))
            {
                // The pin is released at the end of each iteration, before the next root is
                // processed.
                using var pinned = sdoRoot.Pin();
                
                ProcessSdo(pinned, threadRunner);
            }

            // The emitted record is stamped with the runtime schema, matching what
            // Output_GetRecordSchema reports for a running package.
            mapped.ForceSetSchema(_runtime.Schema);
            
            Output.Link.PutData(mapped, context);

            return true;
        }
        
        protected override void EndProcessingThread(Exception exception, RuntimeThreadContext context)
        {
            base.EndProcessingThread(exception, context);

            // The SDO runner is null if InitProcessingThread threw before assigning it.
            var threadCtx = _threadData[context].SdoRunner;
            
            threadCtx?.GatherStatePostExec(); // have to get errors before runtime is destroyed
            
            if (threadCtx == null)
            {
                return;
            }

            threadCtx.Dispose();
        }

        protected override void InitProcessing()
        {
            _threadData = new (this);
        }

        /// <summary>
        /// Throws unless schema evaluation on the running package has already built the runtime.
        /// Otherwise it wires the mapping runner, with its validation error callback, and starts
        /// one SDO thread runner for this thread.
        /// </summary>
        protected override void InitProcessingThread(RuntimeThreadContext context)
        {
            if (_runtime == null)
            {
                throw new InvalidOperationException("Runtime was not initialized");
            }
            
            var threadRunner = _threadData[context];

            threadRunner.SmipRunner = new SchemaMapInPlace.Runner(
                MapInPlace, threadRunner, MapInPlace_ValidationErrorAdded, DictRepo);

            threadRunner.SdoRunner = _runtime.StartThreadRunner();
        }
        
        public IRootedBso Input_GetQuerySchema() => Output.GetQuerySchema();

        public override void AfterDeserialization(PackageContext context)
        {
            base.AfterDeserialization(context);

            // A null context skips the block fixing and the Modified subscription.
            if (context == null)
            {
                return;
            }

            this.FixInBlock(MapInPlace);
            
            // Any change to the map marks the package modified.
            MapInPlace.Modified += (_, __) => Package.SetModified(this, false);
        }
        
        /// <summary>
        /// What this block outputs.
        /// </summary>
        public IRootedBso Output_GetRecordSchema()
        {
            // When prototype init data is reused, the runtime built earlier is returned and no new
            // runtime is built.
            if (TryReusePrototypeInitData)
            {
                if (_runtime == null)
                {
                    throw new InvalidOperationException("Runtime was not initialized");
                }
                
                return _runtime.Schema;
            }
            
            if (!Package.IsRunning)
            {
                // Without a data space, aggregate and root path there is nothing to build, so the
                // input schema passes through.
                if (!HasFullDefinition)
                {
                    return Input.GetRecordSchema();
                }
                
                var postMapSchema = BuildMapInPlaceSchema();
                var schemaBuildContext = new BuildSchemaContext(new (DataSpace, Aggregate), RootPath, postMapSchema);
                
                ConfigBuildSchemaCtx(schemaBuildContext);

                var newSchema =
                    VtsBlockRuntimeDependencies.SdoRuntimeBuilder.BuildSchemaOrNull(schemaBuildContext) ?? postMapSchema;

                this.Diff = schemaBuildContext.FullErrors;
                                    
                newSchema.Freeze();

                foreach(var error in schemaBuildContext.Errors)
                {
                    AddError(error);
                }
                
                return newSchema;
            }

            // Running package: a real runtime is built, which also makes ProcessData and
            // InitProcessingThread usable.
            var aggregateId = new AggregateGlobalId(DataSpace, Aggregate);
            var rootSchemaSafe = BuildMapInPlaceSchema();
            var ctx = new PackageContextHost(Package);
            var buildCtx = new BuildSchemaContext(aggregateId, RootPath, rootSchemaSafe);
            
            ConfigBuildSchemaCtx(buildCtx);
            
            var runtime= VtsBlockRuntimeDependencies.SdoRuntimeBuilder.TryBuild(buildCtx, ctx);
            
            // Handle errors
            foreach (var error in buildCtx.Errors)
            {
                AddError(error);
            }

            // With zero errors a null runtime throws. With one or more errors _runtime is left
            // unchanged and the input schema is returned instead.
            if (buildCtx.Errors.Count == 0)
            {
                _runtime = runtime ?? throw new InvalidOperationException("SDO runtime must be set when no errors are present.");
            }

            if (buildCtx.Errors.Count != 0)
            {
                return Input.GetRecordSchema();
            }
            
            return _runtime.Schema;
        }

        /// <summary>
        /// Copies the three Describe flags onto a build context; both schema paths call it before
        /// building.
        /// </summary>
        internal void ConfigBuildSchemaCtx(BuildSchemaContext buildCtx)
        {
            buildCtx.Describe_ContentHash = Describe_ContentHash;
            buildCtx.Describe_FileName = Describe_FileName;
            buildCtx.Describe_LastModifiedDtm = Describe_LastModifiedDtm;
        }

        /// <summary>
        /// Evaluates the in-place map against the input schema and returns its root record. Throws
        /// if the input has no schema.
        /// </summary>
        private RecordSpec BuildMapInPlaceSchema()
        {
            var schema = Input.GetRecordSchema();

            if (schema == null)
            {
                throw new InvalidOperationException("Input schema was null");
            }
            
            var errors = new List<SchemaError>();

            RecordSpec postMapSchema =
                MapInPlace.EvalSchema(false, schema, errors, Package.IsRunning).RootRecordSafe();
            
            return postMapSchema;
        }
        
        
        /// <summary>
        /// Each missing part of the definition adds its own error, so a block with none set gets
        /// three errors.
        /// </summary>
        protected override void ProcessSchema()
        {
            if (string.IsNullOrEmpty(DataSpace))
            {
                AddError(Lang.SdoBlockNoDataSpace);
            }
            
            if (string.IsNullOrEmpty(Aggregate))
            {
                AddError(Lang.SdoBlockNoAggregate);
            }

            if (RootPath == null)
            {
                AddError(Lang.SdoBlockNoRoot);
            }
            
            base.ProcessSchema();
        }

        
        /// <summary>
        /// Uses the same three conditions as ProcessSchema; Output_GetRecordSchema uses it to
        /// decide whether a design-time build is attempted.
        /// </summary>
        private bool HasFullDefinition 
            => RootPath != null && !String.IsNullOrEmpty(DataSpace) && !String.IsNullOrEmpty(Aggregate);

        protected override BaseBlock Clone()
        {
            SdoBlock clone = (SdoBlock)base.Clone();

            // With prototype reuse the clone keeps what the base clone gives it.
            if (TryReusePrototypeInitData)
            {
                return clone;
            }
            
            // Without reuse the clone gets its own map copy and no runtime. It therefore needs its
            // own schema evaluation before it can process data.
            clone.MapInPlace = MapInPlace.Clone();
            clone._runtime = null;

            return clone;
        }

        private bool _Describe_ContentHash;
        private bool _Describe_LastModifiedDtm;
        private bool _Describe_FileName;
        private string _dataSpace;
        private string _aggregate;
        private SchemaPath _rootPath;
    }


    /// <summary>
    /// Per-thread data for SdoBlock. It serves as the mapping thread data that receives the input
    /// record, and it holds the thread's SDO runner.
    /// </summary>
    public class SdoBlockThreadData : 
        BlockRunner<SdoBlock>, 
        SchemaMapInPlace.IMappingThreadData
    {
        public SdoRuntimeContextThread SdoRunner { get; set; }
    }

    /// <summary>
    /// Carries the inputs of an SDO schema or runtime build: aggregate id, mount point taken from
    /// RootPath, and the mapped input schema. It also carries the Describe flags. SdoBlock reads
    /// back Errors and FullErrors from it after building.
    /// </summary>
    public class BuildSchemaContext
    {
        public BuildSchemaContext(AggregateGlobalId aggregateId, SchemaPath mountPoint, RecordSpec inputSchema)
        {
            AggregateId = aggregateId;
            InputSchema = inputSchema;
            MountPoint = mountPoint;
        }

        public AggregateGlobalId AggregateId { get; }
        public RecordSpec InputSchema { get; }
        public SchemaPath MountPoint { get;  }
        
        public IReadOnlyCollection<string> Errors { get; set; }
        public SchemaDiff FullErrors { set; get; }
        
        public RecordSpec ReturnValue { set; get; }
        
        public bool Describe_ContentHash { get; set; }
        public bool Describe_LastModifiedDtm { get; set; }
        public bool Describe_FileName { get; set; }
    }
}
