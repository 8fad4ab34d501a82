using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Runtime.DecisionTable
{
    /// <summary>
    /// Merges parts of a single aggregate into one higher-level object.
    ///
    /// Responsibilities:
    /// 1. All aggregate parts use the same input CollapsedType
    /// 2. Each part specifies where its output should be mapped
    /// 3. All parts that output the same value use the same output dimensions
    ///
    /// The aggregate runtime will be able during initialization to ensure that there are no conflicts
    ///
    /// There will not be validation that every sub table is specified because it does not harm
    /// </summary>
    static class AggregateRunner
    {
        /// <summary>
        /// Creates either a simple runner for a simple aggregate
        /// or a runner that is able to select a suitable formula runner based on input data
        /// when the aggregate is multi-dimensional
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public  delegate ThreadRunner ThreadFactory();

        public delegate void ThreadRunner(DataRecord input, DataRecord output);
        public static ThreadFactory BuildThreadFactory(AggregateRunnerParameters parameters)
        {
            var formulas = parameters.Formulas;
            //one or more formula has a key binding
            if (formulas.Count>1)
            {
                // With several formulas, every formula needs a key binding, because records are
                // routed to a formula by key values. A single formula may have an empty binding.
                if (formulas.Any(i=>i.KeyBinding.IsEmpty))
                    throw new InvalidOperationException("Multi formula aggregates must define formula values for input key values.");
            }
            //every formula has a key binding with same number of dimensions


            var hasDifferentDimensionStructures = formulas.Select(i => i.KeyBinding.Dimensions.Count).Distinct().Count() > 1;
            if(hasDifferentDimensionStructures)
                throw new InvalidOperationException($"Every formula in a multi formula aggregate {parameters.OutputName} must define the same number of output dimensions.");

            var aggregateOutputName = parameters.OutputName;
            // The output field is resolved before the two factories split, so both report a
            // missing field the same way.
            var outputField = parameters.Context.OutputSchema.Fields[aggregateOutputName] ?? throw new InvalidOperationException($"Aggregate output field '{parameters.OutputName}' missing.");

            // A single formula that still carries a key binding goes through dimension matching.
            // Records whose keys don't match it will then fail instead of always running it.
            if (formulas.Count <= 1 && formulas.First().KeyBinding.IsEmpty)
                return SingleFormulaFactory(formulas.First(), outputField, parameters.Context);
                
            return DimensionMatchingFactory(parameters, outputField);
        }

        /// <summary>
        /// This is factory for situations where an aggregate only uses a single formula
        /// and does not require choosing formulas based on input data
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        static ThreadFactory SingleFormulaFactory(RuntimeReadyFormula formula, FieldSpec outputField, SdoContext context)
        {
            var outputIndex = ((BaseSchemaObject)outputField).Idx;

            var childDataTemplate = new FormulaRunnerParameters()
            {
                Formula = formula.Text,
                InputSchema = context.InputSchema,
                ExecutionHost = context.Host,
                TemplatingContext = formula.TemplatingContext
            };

            var formulaRuntime = FormulaRunner.BuildRuntime(childDataTemplate);

            

            // The check runs once at build time rather than per record. A mismatch between the
            // formula result and the output field fails construction.
            var (isTypeValid, typeValidationError) = VtsTypes.CheckTypeCompatibility(outputField, VtsTypes.FromAggregateDataType(formulaRuntime.ResultType));
            if (!isTypeValid)
                throw new Exception(typeValidationError);

            // Each call to the factory creates its own formula runner, so every thread gets
            // separate runner state while sharing the compiled runtime.
            return () =>
            {
                var runner = formulaRuntime.Factory();
                return (i, o) => 
                { 
                    o[outputIndex] = runner(i);

                    return;
                };
            };
        }

        /// <summary>
        /// This is factory for aggregates that need to choose the formula it executes in runtime
        /// that matches the values in the input data
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="outputField"></param>
        /// <returns></returns>
        static ThreadFactory DimensionMatchingFactory(AggregateRunnerParameters parameters, FieldSpec outputField)
        {
            var context = parameters.Context;
            var formulas = parameters.Formulas;
            
            // An empty dimension would fail later inside DimensionHash. Collecting them here
            // reports every offending formula at once.
            var invalidNodes = formulas.Where(i=>i.KeyBinding.Dimensions.Any(j=>j.IsEmpty)).Select(i=>$"Empty key path found for formula '{i.Text}'").ToList();
            if (invalidNodes.Count > 0)
                throw new InvalidOperationException($"{parameters.OutputName}: {string.Join(",", invalidNodes)}.");

            // Every formula is compiled here, and all of them must share one result data type
            // before the output type check below.
            var (paths,outputTypes) = CreatePaths(parameters.OutputName,context, formulas);


            // The check uses the combined type of all formulas, so a non-mandatory result from any
            // one of them counts against the whole output.
            var (isTypeValid, typeValidationError) = VtsTypes.CheckTypeCompatibility(outputField, VtsTypes.FromAggregateDataType(outputTypes));
            if (!isTypeValid)
                throw new Exception(typeValidationError);

            // Paths are grouped by their dimension hash. Because of this, dimensions whose key
            // path sets hash alike are merged into one search tree.
            var dimensions = paths
                .GroupBy(i=>i.DimensionId)
                .Select(i=> BuildDimension(context.InputSchema, i))
                .ToList();


            var outputIndex = ((BaseSchemaObject)outputField).Idx;

            // Trees and runners are rebuilt on each factory call, so no search structure is shared
            // between threads.
            return () =>
            {
                //one formula runner per distinct formula factory, shared by every search entry that uses it
                var threadRunners = paths
                    .Select(i=>i.ThreadFactory)
                    .Distinct()
                    .ToDictionary(i => i, i => i.Invoke());

                var runtimeReadyDimensions = dimensions
                                        .Select(i => SearchTree.Create<DataRecord, FormulaRunner.ThreadRunner>(
                                                         i.AddressStructure,
                                                         i.Bindings.SelectMany(
                                                             binding => binding.Addresses.Select(address => new SearchEntry<FormulaRunner.ThreadRunner>()
                                                             {
                                                                 Value = threadRunners[binding.Factory], 
                                                                 Address = address.Nodes,
                                                             }
                                                         ))))
                                        .ToList();

                return (i, o) =>
                {
                    // A formula is chosen only if every dimension's search tree yields it. When
                    // any dimension finds no match, it contributes an empty set and the
                    // intersection becomes empty.
                    var matchingTrees = runtimeReadyDimensions.Select(tree => tree.TryGetValue(i, out var runners)
                                    ? runners
                                    : Enumerable.Empty<FormulaRunner.ThreadRunner>())
                                .IntersectAll()
                                .ToList();

                    if (matchingTrees.Count < 1)
                        throw new InvalidOperationException(
                            "No formula matching the data in the input record was found. Most likely not every possible input value was defined in the aggregate definition (" +
                            parameters.OutputName + ").");

                    if (matchingTrees.Count > 1)
                        throw new InvalidOperationException(
                            "Multiple formulas were matched to the data. Aggregate definition (" + parameters.OutputName +
                            ") is invalid.");

                    // Exactly one runner remains at this point. The counts above reject zero or
                    // several matches per record at run time, not at build time.
                    o[outputIndex] = matchingTrees.Single()(i);
                    return;
                };
            };
        }

        class DimensionSearchData
        {
            public IReadOnlyList<AddressNodeDefinition<DataRecord>> AddressStructure { get; set; }
            public IReadOnlyCollection<RuntimeReadyPathBinding> Bindings { get; set; }
        }

        class RuntimeReadyPathBinding
        {
            public FormulaRunner.ThreadFactory Factory { get; set; }
            public IReadOnlyList<RuntimeAddress> Addresses { get; set; }
        }
        class RuntimeAddress
        {
            public IReadOnlyList<AddressNode> Nodes { get; set; }
        }

        class DimensionPathBinding
        {
            public IReadOnlyList<IPathKeyValue> PathKeys { get;set; }

            public FormulaRunner.ThreadFactory ThreadFactory { get; set; }

            public int DimensionId {get;set;}
        }



        static DimensionSearchData BuildDimension(IRootedBso inputSchema, IEnumerable<DimensionPathBinding> dimensionContent)
        {
            // The list is materialised once because it is read twice, for the address structure
            // and for the bindings.
            var contents = dimensionContent.ToList();
            //this is basically for dimension "A" in the dimension match {A,B} => {C,D}
            //but an aggregate dimension may use multiple keys so we will get {A1,A2} => {C,D}
            //so this will create { {A1}, {A2} }
            var address = contents.First()
                .PathKeys
                .Select(j =>
                {
                    //we need this to load dynamic value from the input DataRecord
                    var resolver = new PathResolver(inputSchema, new SchemaPath(j.Path!));

                    return new AddressNodeDefinition<DataRecord>()
                    {
                        Id = j.Path ?? throw new InvalidOperationException("Dimension path was not set"),
                        ValueSelector = record =>
                        {
                            // The resolver is built once per path, outside the selector, and is
                            // reused for every record.
                            return record.ResolveField(resolver);
                        }
                    };
                })
                .ToList();

            //this creates the runtime ready bindings grouped by formula factory
            var bindings = contents
                            .GroupBy(i => i.ThreadFactory)
                            .Select(i => new RuntimeReadyPathBinding()
                            {
                                //an aggregate dimension may use alternative keys which means we will have different bindings
                                //for each set of keys that land on the same data point
                                Factory = i.Key,
                                Addresses = i
                                            .Select(dimension => new RuntimeAddress()
                                            {
                                                Nodes = dimension.PathKeys
                                                            .Select(key => new AddressNode()
                                                            {
                                                                Value = key.Value, //this is the constant value from the definition.
                                                                Id = key.Path ?? throw new InvalidOperationException("Dimension address path was not set"),
                                                            })
                                                            .ToList(),
                                            })
                                            .ToList(),
                            })
                            .ToList();

            return new DimensionSearchData()
            {
                AddressStructure = address,
                Bindings = bindings,
            };
        }

        static (IReadOnlyCollection<DimensionPathBinding> paths, AggregateDataTypeInfo type) CreatePaths(string outputName, SdoContext context,
                                                                 IEnumerable<RuntimeReadyFormula> formulas)
        {
            //transforms each formula backing decision table into runtime runner
            var formulaBindings = formulas
                .Select(formula => new
                {
                    formula,
                    //spread dimensions from each formula into a sequence with sequence so we can
                    //hash it later
                    Dimensions = formula.KeyBinding
                        .Dimensions
                        .Select(dimension => new
                        {
                            Dimension = dimension,
                            Id = DimensionHash(dimension),
                        })
                        .OrderBy(i => i.Id)
                        .ToList()
                })
                .ToList();

            //this is not going to catch all possible problems, but as first approximation.
            //first check tha all output dimensions are transmitted through the same number of dimsnensions
            var inconsistentDimensions = formulaBindings.Select(i => SequenceHash(i.Dimensions.Select(j => j.Id)))
                                      .Distinct()
                                      .Count() > 1;

            if(inconsistentDimensions)
                throw new InvalidOperationException($"All parts of the aggregate {outputName} should use same output dimensions configuration.");
            var bindings = formulaBindings
                .Select(i => new
                {
                    Runtime = FormulaRunner.BuildRuntime(new FormulaRunnerParameters()
                                                         {
                                                             InputSchema = context.InputSchema,
                                                             ExecutionHost = context.Host,
                                                             Formula = i.formula.Text,
                                                             TemplatingContext = i.formula.TemplatingContext,

                                                         }),
                    i.Dimensions,
                })
                .ToList();

            // Result types are compared as a whole here, and then by data type alone. This allows
            // formulas that differ only in whether they are mandatory.
            var outputTypes = bindings.Select(i=>i.Runtime.ResultType)
                        .Distinct()
                        .ToList();

            var dataTypes = outputTypes.Select(i => i.Type).Distinct().ToList();

            if (dataTypes.Count > 1)
            {
                throw new Exception("Each formula of the aggregate "+outputName+" should return the same data type (" + string.Join(", ", dataTypes) + ").");
            }

            return (bindings.SelectMany(formula => formula.Dimensions.SelectMany(dimension => dimension.Dimension.AlternativePaths.Select(
                    path => new DimensionPathBinding()
                    {
                        PathKeys = path.Keys,
                        ThreadFactory = formula.Runtime.Factory, //note that each factory may be shared by multiple paths, this is normal

                        DimensionId = dimension.Id,

                    }
                ))).ToList(),
            new AggregateDataTypeInfo(dataTypes.Single(), outputTypes.All(i=>i.Mandatory)));
        }


        
        


        static int SequenceHash<T>(IEnumerable<T> items)
        {
            // XOR makes the hash independent of item order, and equal items cancel in pairs: the
            // sequence {x, x} hashes like an empty one. With items a and b the result is (a*56) ^
            // (b*56). Two different layouts can collide, so the check built on this only
            // approximates.
            return items.Aggregate(0, (current, item) => current ^ (item.GetHashCode() * 56));
        }

        static int DimensionHash(DimensionBinding<IPathKeyValue> dimension)
        {
            if(dimension.IsEmpty)
                throw new ArgumentException("Dimension can not be empty.");

            // Only the first alternative path is hashed, so the other alternatives of a dimension
            // are taken to read the same key paths. A null path hashes as "".
            return SequenceHash(dimension.AlternativePaths.First().Keys.Select(i => i.Path ?? ""));
        }
    }
}
