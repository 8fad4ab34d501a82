/*
 * Runtime factory for C# code components. LoadValid compiles the user code against the data space
 * schema for analysis and returns the resulting aggregates with any compile errors. CreateRunner
 * obtains a compiled runtime descriptor and wraps it in a runner that calls each requested
 * aggregate in order on a fresh SDO per record. Compiled descriptors are cached in a
 * DescriptorLoader stored in the processing context under "CSharpRunners". The cache key is the
 * data space, input schema, output schema and file name, so creating runners again for the same
 * combination reuses one compiled assembly.
 */
#nullable disable

using System.Collections.Concurrent;
using System.Reflection;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode;
using RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.Code;

public class CSharpCodeRuntimeFactory : ISdoRtFactory
{
    private readonly ISdoSpaceCatalog _catalog;
    private readonly CSharpOptions _csharpOptions;

    public CSharpCodeRuntimeFactory(ISdoSpaceCatalog catalog, CSharpOptions options)
    {
        _catalog = catalog;
        _csharpOptions = options;
    }

    public Type ComponentType => typeof(CSharpCodeData);
    public bool HandlesMultiRecords => false;

    public ISdoRunner CreateRunner(SdoRunnerContext context)
    {
        // The loader is shared by every runner created in the same processing context, and it
        // resolves data space schemas through the catalog.
        ICSharpSdoDescriptor descriptor = context.ProcessingContext.GetOrAdd("CSharpRunners", _ => new DescriptorLoader(i => _catalog.Get(i).LoadSchema())).LoadOrGet(context, _csharpOptions);
        // One invoker per aggregate, in the order the context lists them; the sequence is
        // materialized once when the runner is constructed.
        IEnumerable<Func<ICSharpSdo, object>> plan = context.Aggregates.Select(i => descriptor.AggregateInvoker(i.Name));

        return new CSharpCodeRunner(descriptor, plan);
    }

    public RentaRel.archITekt.Sdo.Api.InfoData<IEnumerable<Api.Aggregates.IAggregateData>> LoadValid(object dto, ISdoMetaContext meta, ILoadContext context)
    {
        IDataSpace dataSpace = _catalog.Get(meta.DataSpace);

        // An InvalidCastException is thrown if the dto is not CSharpCodeData, the type this
        // factory reports as ComponentType.
        CSharpCodeData csharpData = (CSharpCodeData)dto;

        // The class name comes from the file name without its extension, converted to a C#
        // identifier.
        CSharpSdoFileInfo fileInfo = new CSharpSdoFileInfo
        {
            ClassName = Path.GetFileNameWithoutExtension(context.FileName).CSharpIdentifier(),
            InputRecord = new SchemaPath(meta.InputDataPath),
            OutputRecord = new SchemaPath(meta.OutputPath),
            DataSpace = meta.DataSpace,
            FullFilePath = context.FileName
        };
        SchemaSpec ds = dataSpace.LoadSchema();

        // Non-technical fields count as partial context unless their SdoFileAnnotation names this
        // same file; fields without the annotation are included.
        CompiledSchemaSpec partialCtx = CSharpAggregateLoader.CompileSchema(new SchemaCompilationParameters
        {
            Schema = ds,
            DataSpace = ds,
            SdoFileInfo = fileInfo,
            InputFieldSelector = i => !i.IsTechnical,
            PartialFieldSelector = i => !i.IsTechnical && i.GetAnnotation<SdoFileAnnotation>()?.FileName != context.FileName,
            Usage = CompiledSchemaUsage.Analysis,
        });

        // Analysis compilation uses CSharpOptions.Default, not the options this factory was
        // constructed with.
        CSharpAggregateLoadResult compilationResult = CSharpAggregateLoader.Load(csharpData.Code, fileInfo, partialCtx, CSharpOptions.Default);

        return Api.InfoData.FromValue<IEnumerable<Api.Aggregates.IAggregateData>>(compilationResult.Aggregates, compilationResult.Errors);
    }

    private class DescriptorLoader
    {
        /// <summary>
        /// With GetOrAdd, concurrent misses on one key can run Load more than once, but only one
        /// descriptor is stored and returned.
        /// </summary>
        private readonly ConcurrentDictionary<Key, ICSharpSdoDescriptor> _descriptors = new();

        /// <summary>
        /// The default struct equality compares all four properties, each through its own Equals.
        /// </summary>
        private struct Key
        {
            public Key(string dataSpace, RecordSpec inputSchema, RecordSpec outputSchema, string fileName)
            {
                DataSpace = dataSpace;
                InputSchema = inputSchema;
                OutputSchema = outputSchema;
                FileName = fileName;
            }

            public string DataSpace { get; }
            public RecordSpec InputSchema { get; }
            public RecordSpec OutputSchema { get; }
            public string FileName { get; }
        }

        private readonly Func<string, SchemaSpec> _dataSpaceLoader;

        public DescriptorLoader(Func<string, SchemaSpec> dataSpaceLoader)
        {
            _dataSpaceLoader = dataSpaceLoader;
        }

        public ICSharpSdoDescriptor LoadOrGet(SdoRunnerContext context, CSharpOptions options)
        {
            Api.Aggregates.SdoGeneralDefinition sdoGeneral = context.SdoGeneralDefinition;
            Key key = new(sdoGeneral.DataSpace, context.InputSchema, context.OutputSchema, sdoGeneral.FileName);

            return _descriptors.GetOrAdd(key, _ => Load(context, options));
        }

        private ICSharpSdoDescriptor Load(SdoRunnerContext context, CSharpOptions options)
        {
            Api.Aggregates.SdoGeneralDefinition sdoGeneral = context.SdoGeneralDefinition;
            CSharpCodeData csharpData = (CSharpCodeData)context.Dto;

            string className = Path.GetFileNameWithoutExtension(sdoGeneral.FileName).CSharpIdentifier();
            // Both records must resolve to a path from the schema root record; otherwise
            // compilation is refused with InvalidOperationException.
            CSharpSdoFileInfo fileInfo = new CSharpSdoFileInfo
            {
                ClassName = className,
                InputRecord = context.InputSchema.PathFromSchemaRootRecord() ?? throw new InvalidOperationException("Input schema was not placed in root record"),
                OutputRecord = context.OutputSchema.PathFromSchemaRootRecord() ?? throw new InvalidOperationException("Output schema was not placed in root record"),
                DataSpace = sdoGeneral.DataSpace,
                FullFilePath = sdoGeneral.FileName
            };

            RuntimeAggregateLoadResult compilationResult = RuntimeAggregateCompiler.Compile(new()
            {
                DataSpace = _dataSpaceLoader(sdoGeneral.DataSpace),
                UserCode = csharpData.Code,
                FileInfo = fileInfo,
                InputSchema = context.InputSchema,
                OutputSchema = context.OutputSchema,
                CSharpOptions = options
            });

            // The message puts the class name and the first error on one line and each further
            // error on its own line. For example, errors [e1, e2] give "CSharp SDO 'X' runtime
            // compilation error. e1" followed by "e2".
            if (!compilationResult.Success)
            {
                throw new Exception(string.Join(Environment.NewLine, new[] { $"CSharp SDO '{className}' runtime compilation error." + (compilationResult.Errors.Count > 0 ? " " + compilationResult.Errors.First() : "") }.Concat(compilationResult.Errors.Skip(1))));
            }

            // Loads the emitted assembly together with its symbols, then instantiates the
            // descriptor type named by the compiler through its parameterless constructor.
            Assembly asm = Assembly.Load(compilationResult.Assembly.ToArray(), compilationResult.Pdb.ToArray());
            return (ICSharpSdoDescriptor)Activator.CreateInstance(asm.GetType(compilationResult.RuntimeDescriptor))!;
        }
    }

    /// <summary>
    /// Holds no per-thread state, so it serves as its own runner thread, and its post-execution and
    /// dispose hooks do nothing.
    /// </summary>
    private class CSharpCodeRunner : ISdoRunner, IDisposable, ISdoRunnerThread
    {
        private readonly ICSharpSdoDescriptor _descriptor;
        private readonly IReadOnlyList<Func<ICSharpSdo, object>> _plan;

        public CSharpCodeRunner(ICSharpSdoDescriptor descriptor, IEnumerable<Func<ICSharpSdo, object>> executionPlan)
        {
            _descriptor = descriptor;
            _plan = executionPlan.ToList();
        }

        public void Execute(DataRecord input, DataRecord output, ICurrentProcessingContext context)
        {
            // A new SDO binds each input and output record pair; plan items run in order and their
            // return values are discarded.
            ICSharpSdo sdo = _descriptor.CreateSdo(input, output);
            foreach (Func<ICSharpSdo, object> planItem in _plan)
            {
                planItem(sdo);
            }
        }

        ISdoRunnerThread ISdoRunner.CreateRunnerThread() => this;

        void ISdoRunnerThread.GatherStatePostExec()
        {
        }

        void IDisposable.Dispose()
        {
        }
    }
}
