/*
 * Builds a record schema for a set of aggregate descriptions, checked against a data space schema.
 * An execution plan from AggregateExecutionAnalyzer comes first; without one the method returns
 * null with the analyzer's single error. Each aggregate's outputs and dependencies become
 * PathDescription entries, each classified by a closure built from the plan, and the entries are
 * then validated. Any validation message stops the build. Otherwise field paths (output entries
 * preferred) and record paths are added to a WorkingRecord, and the unwrapped result takes
 * Multiple and Mandatory from the matching data space records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;

namespace RentaRel.archITekt.Sdo.Core.Blocks
{
    public static class AggregateSchemaBuilder
    {
        /// <summary>
        /// errors is assigned on every return: one analyzer error, the validation messages, or an
        /// empty collection on success alongside a non-null record.
        /// </summary>
        public static RecordSpec BuildSchemaOrNull(IEnumerable<AggregateDescription> aggregates, SchemaSpec dataSpace, out IReadOnlyCollection<string> errors)
        {
            // Materialized once because the list is read both by the analyzer and by the path
            // projection below.
            var analyzed = aggregates.ToList();
            var plan = AggregateExecutionAnalyzer.ExecutionPlanOrNull(analyzed, out var error);

            if (plan == null)
            {
                errors = new[] { error };
                return null;
            }

            // ToList forces the lazy YieldPaths, so a path the classificator cannot place throws
            // InvalidOperationException here rather than later.
            var paths = analyzed
                .SelectMany(i => YieldPaths(i, dataSpace, BuildClassificator(plan)))
                .ToList();

            errors = ValidatePaths(paths).ToList();

            if (errors.Count > 0)
            {
                return null;
            }

            var rr = new WorkingRecord();

            // Outputs carry Priority 1 and dependencies Priority 2, so for a shared path the
            // output entry supplies type, file and classification. For example, output "A.X" (Int)
            // and dependency "A.X" keep the output entry. Dependencies that did not resolve in the
            // schema have no ElementType and are skipped here.
            foreach (var path in paths
                         .Where(i => i.ElementType == ElementType.Field)
                         .GroupBy(i => i.Path)
                         .Select(i => i.OrderBy(j => j.Priority).First()))
            {
                // An output path absent from the data space resolves to null, and the field then
                // gets no description.
                var schemaField = dataSpace.RootRecord.TryResolveElement(path.Path);
                var description = schemaField?.GetAnnotation<ADescription>()?.Value;

                // The second argument is the owning record's path, obtained by trimming one
                // trailing element from the field path; the field itself is named by
                // Path.LastName.
                rr.AddOrUpdateField(path.ToFieldSpec(description), path.Path.TrimEnd(1).ToString());
            }

            // Only dependencies that resolve to a RecordSpec produce Record entries. The
            // classificator is a pure lookup on the path, so every entry in a group carries the
            // same classification and First is enough.
            foreach (var item in paths
                         .Where(i => i.ElementType == ElementType.Record)
                         .GroupBy(i => i.Path)
                         .Select(i => i.First()))
            {
                rr.AddOrUpdateRecord(item.Path.ToString(), i => i.AddAnnotation(item.Classification.ToAnnotation()));
            }

            var result = rr.Unwrap();

            // The flattened items are snapshotted with ToList before being mutated. Records with
            // no counterpart in the data space end up with Multiple and Mandatory false.
            foreach (var item in result.Flatten().ToList())
            {
                var rsc = dataSpace.RootRecord.ResolveRecord(item.PathFromRoot());
                item.Multiple = rsc?.Multiple == true;
                item.Mandatory = rsc?.Mandatory == true;
            }

            return result;
        }

        /// <summary>
        /// Sets are checked in order: direct inputs, then all inputs, then all outputs. A path read
        /// by a first-layer aggregate is Input even if another aggregate writes it. A path read
        /// later and written somewhere is IndirectOutput, and a path only written is Output.
        /// </summary>
        private static Func<string, PathClassification> BuildClassificator(ExecutionPlan plan)
        {
            var allInputs = plan.All.SelectMany(i => i.Dependencies).Select(i => i.FullPath).ToHashSet();
            var allOutputs = plan.All.SelectMany(i => i.AbsoluteOutputPaths).ToHashSet();

            var directInputs = plan.Layers[0].All.SelectMany(i => i.Dependencies).Select(i => i.FullPath).ToHashSet(); //layer by design requires all aggregates from the previous layer - so this is input only for this or other aggregates.

            PathClassification call(string path)
            {
                if (directInputs.Contains(path))
                {
                    return PathClassification.Input;
                }

                if (allInputs.Contains(path))
                {
                    if (!allOutputs.Contains(path))
                    {
                        return PathClassification.Input;
                    }

                    return PathClassification.IndirectOutput;
                }

                if (allOutputs.Contains(path))
                {
                    return PathClassification.Output;
                }

                // A path that is neither read nor written by any planned aggregate has no
                // classification.
                throw new InvalidOperationException($"Unable to classify a path {path}.");
            } 

            return call;
        }

        /// <summary>
        /// Lazy iterator, evaluated by ToList in BuildSchemaOrNull. First, dependencies classified
        /// Input that did not resolve in the schema are reported. Second, dependencies resolving to
        /// a record that still declare a data type are reported. Third, field paths whose entries
        /// disagree on type are reported, e.g. an Int output and a String input on the same path.
        /// </summary>
        private static IEnumerable<string> ValidatePaths(IReadOnlyCollection<PathDescription> paths)
        {
            foreach (var i in paths.Where(i => i.ElementType == null && i.Classification == PathClassification.Input))
            {
                yield return Lang.SchemaValidationMissingInput.Replace("%path%", i.Path.ToString());
            }

            foreach (var i in paths.Where(i => i.ElementType != ElementType.Field && i.Type != null && i.ElementType != null))
            {
                yield return Lang.SchemaValidationInputTypeMismatch.Replace("%path%", i.Path.ToString())
                    .Replace("%type%", i.Type.ToString());
            }

            foreach (var i in paths.Where(i => i.ElementType == ElementType.Field && i.Type != null).GroupBy(i => i.Path).Select(i => new
            {
                Path = i.Key,
                DistinctTypes = i.Select(j => j.Type).Distinct().ToList()
            })
                         .Where(i => i.DistinctTypes.Count > 1))
            {
                yield return Lang.SchemaValidationTypeCollision.Replace("%path%", i.Path.ToString())
                    .Replace("%types%", string.Join(", ", i.DistinctTypes));
            }
        }

        /// <summary>
        /// A dependency's type is its declared DataType; failing that, it is derived from the
        /// resolved FieldSpec, and it stays null for records or unresolved paths.
        /// </summary>
        private static IEnumerable<PathDescription> YieldPaths(AggregateDescription aggregate, SchemaSpec schema, Func<string, PathClassification> classificator)
        {
            foreach (var output in aggregate.Outputs)
            {
                var path = AggregatePath.Combine(aggregate.OutputPath, output.Name);
                yield return new PathDescription()
                {
                    Path = new SchemaPath(path), ElementType = ElementType.Field, Classification = classificator(path), Type = output.OutputDataType, FileName = aggregate.FileName, VersionStorageInfo = aggregate.File.VersionStorageInfo, Priority = 1
                };
            }

            foreach (var input in aggregate.Dependencies)
            {
                var sp = new SchemaPath(input);
                var element = schema.RootRecord.ResolveElement(sp);
            
                yield return new PathDescription()
                {
                    Path = sp, Classification = classificator(input), Type = input.DataType ?? (element is FieldSpec field ? field.ToAggregateDataTypeOrNull() : null), FileName = aggregate.FileName, ElementType = element == null ? (ElementType?)null : (element is RecordSpec) ? ElementType.Record : ElementType.Field, Priority = 2, VersionStorageInfo = aggregate.File.VersionStorageInfo
                };
            }
        }

        [DebuggerDisplay("{DebuggerDisplay,nq}")]
        private sealed class PathDescription
        {
            private string DebuggerDisplay => $"{nameof(PathDescription)} Path: {Path} Type: {Type} Priority: {Priority}";

            public SchemaPath Path { get; set; }

            public AggregateDataTypeInfo? Type { get; set; }

            public string FileName { get; set; }

            public int Priority { get; set; }

            public ElementType? ElementType { get; set; }

            public PathClassification Classification { get; set; }

            public SdoVersionStorageInfo VersionStorageInfo { get; set; }

            /// <summary>
            /// Throws when no type is set or the type has no runtime mapping. Mandatory comes from
            /// the mapped type, not from the data space.
            /// </summary>
            public FieldSpec ToFieldSpec(string description)
            {
                if (!Type.HasValue)
                {
                    throw new InvalidOperationException("Field must have it's type defined.");
                }

                var mapped = VtsTypes.FromAggregateDataTypeOrNull(Type.Value);

                if (mapped == null)
                {
                    throw new InvalidOperationException($"Aggregate type {Type.Value} is not supported by the runtime execution engine.");
                }

                var result = new FieldSpec
                {
                    Name = Path.LastName,
                    Mandatory = mapped.Mandatory,
                    Type = mapped.VtsType
                }.AddAnnotation(new SdoFileAnnotation()
                {
                    FileName = FileName,
                    File = VersionStorageInfo
                }).AddAnnotation(Classification.ToAnnotation());

                if (!string.IsNullOrEmpty(description))
                {
                    result.AnnotationsAdd(new ADescription(description));
                }

                return result;
            }
        }

        private enum PathClassification
        {
            Input,
            IndirectOutput,
            Output,
        }

        private enum ElementType
        {
            Field,
            Record
        }

        /// <summary>
        /// Converts a classification to its schema annotation, one annotation type per enum member.
        /// </summary>
        private static AnnotationBase ToAnnotation(this PathClassification path)
        {
            return path switch
            {
                PathClassification.IndirectOutput => new SdoIndirectOutputAnnotation(),
                PathClassification.Input => new SdoInputAnnotation(),
                PathClassification.Output => new SdoOutputAnnotation(),
                _ => throw new ArgumentException(nameof(path))
            };
        }
    }
}
