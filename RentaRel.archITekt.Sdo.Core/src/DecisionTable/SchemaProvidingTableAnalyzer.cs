/*
 * Wraps an ITableAnalyzer with data-space lookup. Each public call first resolves the named space
 * into a context holding its loaded schema and expression provider. If the space is unknown, it
 * returns an empty result instead of analysing. FindAggregates checks every found aggregate
 * against names already present in that schema and attaches errors to conflicts.
 * FindAggregatesAsSchema turns the found aggregates into fields of a new record.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    /// <summary>
    /// Pairs the analysed aggregates with general analysis errors.
    /// </summary>
    public class AggregateAnalysisResult
    {
        public IReadOnlyCollection<AggregateAnalysisData> Aggregates { get; }
        public IReadOnlyCollection<string> Errors { get; }

        public AggregateAnalysisResult(IEnumerable<AggregateAnalysisData> aggregates,
            IEnumerable<string> errors)
        {
            // The inputs are copied into lists, so lazy sequences are enumerated once and later
            // reads see a fixed snapshot.
            Aggregates = aggregates.ToList();
            Errors = errors.ToList();
        }
        
        /// <summary>
        /// A single shared instance returned when the data space cannot be found.
        /// </summary>
        public static readonly AggregateAnalysisResult Empty =
            new AggregateAnalysisResult(Enumerable.Empty<AggregateAnalysisData>(), Enumerable.Empty<string>());
    }
    
    public class SchemaProvidingTableAnalyzer
    {
        private readonly ISdoSpaceCatalog _sdoSpaces;
        private readonly ITableAnalyzer _analyzer;

        public SchemaProvidingTableAnalyzer(
            ISdoSpaceCatalog sdoSpaces,
            ITableAnalyzer analyzer)
        {
            _sdoSpaces = sdoSpaces;
            _analyzer = analyzer;
        }

        public AggregateAnalysisResult FindAggregates(string filePath, TableAnalysisContext context, string dataSpace)
        {
            // Yields null for an unknown data space; analysis is then skipped entirely.
            var dataContext = TryBuildContext(dataSpace);
            if (dataContext == null) return AggregateAnalysisResult.Empty;
            var result = _analyzer.FindAggregates(context, dataContext);

            var finalAggregates = result.Aggregates.Select(aggregate =>
            {
                // Looks up the aggregate's full path under the output path in the schema's root
                // record to detect a name clash.
                var existing = dataContext.SchemaSpec.RootRecord
                    .TryResolveElement(new SchemaPath(AggregatePath.GetFullPath(aggregate.Name, context.OutputPath)));

                if (existing == null)
                    return aggregate;
                
                var existingFilePath = existing.GetAnnotation<SdoFileAnnotation>()?.FileName;

                // An existing element with no file annotation is treated as a duplicate
                // definition, and the %name% placeholder is filled in.
                if (existingFilePath == null)
                    return aggregate.WithError(
                        Lang.TableAnalysisDuplicatedAggregate.Replace("%name%", aggregate.Name));

                // A clash with an element from the same file is accepted, since re-analysing that
                // file finds its own aggregates again.
                if (existingFilePath == filePath)
                    return aggregate;
                
                // Another existing aggregate!
                return aggregate.WithError(Lang.TableAnalysisExistingAggregate
                    .Replace("%name%", aggregate.Name)
                    .Replace("%file%", existingFilePath));
            }).ToArray();

            // Errors reported by the analyzer are passed through unchanged alongside the checked
            // aggregates.
            return new AggregateAnalysisResult(finalAggregates, result.Errors);
        }

        private DataSpaceContext TryBuildContext(string dataSpace)
        {
            // The schema is loaded anew on each call, so every analysis sees the space's current
            // schema.
            var space = _sdoSpaces.Get(dataSpace);
            if (space == null) return null;
            return new DataSpaceContext
            {
                SchemaSpec = space.LoadSchema(),
                ExpressionProvider = space.ExpressionProvider
            };
        }

        public RecordSpec FindAggregatesAsSchema(TableAnalysisContext context, string dataSpace)
        {
            var dataContext = TryBuildContext(dataSpace);
            // An unknown data space yields an empty record named "root".
            if (dataContext == null) return new RecordSpec {Name = "root"};
            var aggregates = _analyzer.FindAggregates(context, dataContext).Aggregates;
            var record = new RentaRel.archITekt.Sdo.Core.Utils.WorkingRecord();

            foreach (var aggregate in aggregates)
            {
                // The declared type wins, and the runtime type is used only when no type was
                // declared.
                var typeInfo = VtsTypes.FromAggregateDataTypeOrString(aggregate.DefinedType ?? aggregate.RuntimeType);
                var fieldSpec = new FieldSpec
                {
                    Type = typeInfo.VtsType,
                    Mandatory = typeInfo.Mandatory,
                    Name = aggregate.Name
                };
                // Unlike FindAggregates, this path does no clash checking; fields are added or
                // updated under the output path.
                record.AddOrUpdateField(fieldSpec, context.OutputPath);
            }

            return record.Unwrap();
        }
    }
}
