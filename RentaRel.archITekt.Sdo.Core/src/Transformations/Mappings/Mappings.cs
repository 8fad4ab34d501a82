/*
 * Works out what a mapping reads and produces, and builds the schema the mapping exposes as
 * output. FindMappings follows clone-rename-select operations with a path tracker so each input
 * the analyzer finds can be traced back to its original path. It combines those direct inputs with
 * renamed inputs, fields read by the output operations, and inner dependencies the mapping leaves
 * untouched. Outputs are searched only under the mapping's output path. BuildOutputSchema clones
 * the data space's prototype schema and removes fields previously attributed to this mapping. It
 * then adds one annotated output field per output of the inner aggregate.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings
{
    public class Mappings
    {
        private readonly IAggregateDescriptionSource _aggregates;
        private readonly SchemaOperationsAnalyzer _analyzer;
        private readonly SdoSpaceCatalog _sdoSpaces;

        public Mappings(IAggregateDescriptionSource aggregates, SchemaOperationsAnalyzer analyzer, SdoSpaceCatalog sdoSpaces)
        {
            _aggregates = aggregates;
            _analyzer = analyzer;
            _sdoSpaces = sdoSpaces;
        }

        public MappingResult FindMappings(
            RecordOperations input,
            RecordOperations output,
            ISdoMetaContext mappingMeta,
            IEnumerable<AggregateDependency> innerDependencies)
        {
            // The tracker maps each path after renames back to its initial value, so later lookups
            // can report dependencies by their original names.
            var cloneOperations = input.Operations.OfType<CloneRenameSelectOperation>().ToList();
            var pathTracker = cloneOperations.ToPathTracker();

            var directInputs = _analyzer
                .FindInputs(input.RootRecord, input.Operations)
                .Select(i =>
                {
                    // The analyzer yields current paths; each is translated to its pre-rename path
                    // and the field is resolved in the input root record at that path.
                    var initialValue = pathTracker.FindPathData(i).InitialValue;
                    var field = input.RootRecord.ResolveField(new SchemaPath(initialValue));
                    return new AggregateDependency(initialValue, field.ToAggregateDataTypeOrNull());
                })
                .ToList();

            // For a clone of a.b with NewName c, the tracked path is a.c; only renames whose
            // origin resolves to a field are kept, and two renames ending at the same current path
            // would make ToDictionary throw.
            var renamedInputs = cloneOperations
                .Select(i => pathTracker.FindPathData(i.SchemaPath.ReplaceLast(i.NewName).ToString()))
                .Select(i => new
                {
                    Path = i,
                    Field = input.RootRecord.TryResolveElement(new SchemaPath(i.InitialValue)) as FieldSpec
                })
                .Where(i => i.Field != null)
                .ToDictionary(
                    i => i.Path.CurrentValue, 
                    i => new AggregateDependency(i.Path.InitialValue, i.Field.ToAggregateDataTypeOrNull()));

            // Every path any input operation targets, used below to drop inner dependencies the
            // mapping alters.
            var touchedPaths = input.Operations.Select(i => i.SchemaPath.ToString()).Distinct().ToHashSet();
            // Fields read by the output operations count as inputs too, reported by their path
            // from the root; paths that are not fields are skipped.
            var innerOutputDependencies = _analyzer
                .FindInputs(output.RootRecord, output.Operations)
                .Select(i => output.RootRecord.TryResolveElement(new SchemaPath(i)) as FieldSpec)
                .Where(i => i != null)
                .Select(i => new AggregateDependency(i.PathFromRoot().ToString(), i.ToAggregateDataTypeOrNull()));

            // Inner dependency paths are prefixed with the mapping's input data path; those the
            // input operations touch or that are rename results are dropped, since the entries
            // above already describe them.
            var innerDependenciesEnd = innerDependencies
                .Where(i =>
                {
                    var fullPath = AggregatePath.Combine(mappingMeta.InputDataPath, i.FullPath);
                    return !touchedPaths.Contains(fullPath) && !renamedInputs.ContainsKey(fullPath);
                });

            var outputRecord = output.RootRecord.ResolveRecord(new SchemaPath(mappingMeta.OutputPath));

            var mappedOutputs = _analyzer.FindOutputs(outputRecord, output.Operations).ToList();

            return new MappingResult()
            {
                Outputs = mappedOutputs,
                Inputs = directInputs
                    .Concat(innerOutputDependencies)
                    .Concat(innerDependenciesEnd)
                    .Concat(renamedInputs.Values)
                    .Distinct()
                    .ToList()
            };
        }

        public AggregateDescription LoadAggregateOrNull(AggregateGlobalId id)
        {
            return _aggregates.ReadOrNull(id);
        }

        public SchemaSpec BuildOutputSchemaOrNull(
            AggregateGlobalId mappingId,
            AggregateGlobalId innerId,
            string outerOutputPath)
        {
            // Returns null when the inner aggregate cannot be read; the prototype schema comes
            // from the mapping's own data space.
            var inner = LoadAggregateOrNull(innerId);
            if (inner == null) return null;
            var proto = _sdoSpaces.Get(mappingId.DataSpace).LoadSchema();
            return BuildOutputSchema(proto, mappingId, inner, outerOutputPath);
        }

        public static SchemaSpec BuildOutputSchema(
            SchemaSpec proto, 
            AggregateGlobalId mappingId, 
            IAggregateData innerAggregate, 
            string outerOutputPath)
        {
            // Editing a clone leaves the prototype schema itself unchanged.
            var outputSchema = proto.Clone();

            // The predicate is true for fields without ASdoInfo and for fields whose ParentId is
            // another aggregate, so only fields tied to this mapping are affected.
            outputSchema.RootRecord.FilterFieldsInPlace(
                i => i.GetAnnotation<ASdoInfo>() is { } sdoInfo
                    ? sdoInfo.ParentId != mappingId
                    : true);

            var outputRecord = outputSchema.RootRecord.ResolveRecord(new SchemaPath(outerOutputPath));

            foreach (var outputDescription in innerAggregate.Outputs)
            {
                // Each inner output becomes a field taking its name, mandatory flag and converted
                // type from the output description, marked with SdoOutputAnnotation so the output
                // validator treats it as part of the output.
                var field = outputRecord.Fields.AddOrGet(
                    new FieldSpec
                    {
                        Name = outputDescription.Name,
                        Mandatory = outputDescription.OutputDataType.Mandatory,
                        Type = outputDescription.OutputDataType.Type.FromAggregateDataTypeOrString()
                    })
                    .AddAnnotation(new SdoOutputAnnotation());

                // A description annotation is set only for a non-empty description.
                if (!string.IsNullOrEmpty(outputDescription.Description))
                {
                    field.SetAnnotation(new ADescription(outputDescription.Description), true);
                }
            }

            return outputSchema;
        }
    }

    /// <summary>
    /// Result of FindMappings: deduplicated input dependencies and the outputs found under the
    /// mapping's output path.
    /// </summary>
    public class MappingResult
    {
        public IReadOnlyCollection<AggregateDependency> Inputs { get; set; }
        public IReadOnlyCollection<AggregateOutput> Outputs { get; set; }
    }

    /// <summary>
    /// Pairs a root record with the schema operations applied to it, one for the input side and one
    /// for the output side.
    /// </summary>
    public class RecordOperations
    {
        public RecordSpec RootRecord { get; set; }
        public IReadOnlyList<SimpleSchemaOperation> Operations { get; set; }
    }
}
