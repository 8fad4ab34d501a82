/*
 * Derives aggregate definitions from a decision table. Each definition gets a name, analyzed
 * formulas, input dependencies, a type and error messages. The public FindAggregates builds a
 * fresh TableAnalyser per call. Its constructor groups the table's items by output key and builds
 * a template definition from the template dimension. A first pass analyzes every formula with the
 * injected IAnalyzer and, when a template exists, expands each aggregate once per template value.
 * When names are unique, aggregates are ordered into dependency layers; cycles are marked as
 * errors, and several layers trigger a second pass that re-analyzes each layer against a cloned
 * schema extended with earlier outputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using RentaRel.archITekt.Core.DependencyAnalysis;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Analysis;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    /// <summary>
    /// Holds no state beyond the injected analyzer, so separate FindAggregates calls do not share
    /// results.
    /// </summary>
    public class TableAnalysis : ITableAnalyzer
    {
        private readonly IAnalyzer _analyzer;
        public static string TemplateTreeName = "template";

        /// <summary>
        /// Type given to a per-output-key templated item in the first pass when that key proposes
        /// no data type of its own.
        /// </summary>
        public static readonly AggregateDataTypeInfo DefaultTemplateFieldType = new AggregateDataTypeInfo(AggregateDataType.String, true);

        public TableAnalysis(IAnalyzer analyzer)
        {
            _analyzer = analyzer;
        }

        /// <summary>
        /// Post-checks the analyser's result. An aggregate whose defined type cannot accept its
        /// runtime type gets a mismatch error. Every member of a group sharing a name gets a
        /// duplicate error, not only the extra ones. Table-level errors pass through unchanged.
        /// </summary>
        public AggregateAnalysisResult FindAggregates(TableAnalysisContext context, DataSpaceContext space)
        {
            var analyser = new TableAnalyser(context, space, _analyzer);
            var raw = analyser.FindAggregates();
            return new AggregateAnalysisResult(raw.Aggregates.Select(i =>
                {
                    if (i.DefinedType.HasValue && !i.DefinedType.Value.IsAssignableFrom(i.RuntimeType))
                        return i.WithError(Lang.TableAnalysisTypeMismatch.Replace("%name%", i.Name).Replace("%definedType%", i.DefinedType.ToString()).Replace("%runtimeType%", i.RuntimeType.ToString()));
                    return i;
                })
                .GroupBy(i => i.Name)
                .SelectMany(group => group.Select(item => group.Count() > 1 ? item.WithError(Lang.TableAnalysisMultipleAggregateDefinitions.Replace("%name%", item.Name)) : item))
                .ToList(), raw.Errors);
        }

        /// <summary>
        /// Collects the distinct keys that items use under the first dimension holding the given
        /// role, at every header position with that role. For example, a header [Input, Output,
        /// Output] gives indices [1, 2], and each of an item's paths in that dimension contributes
        /// path[1] and path[2]. No such dimension gives an empty sequence.
        /// </summary>
        public static IEnumerable<DecisionKey> FindAggregateKeys(TableAnalysisContext context, KeyRole role)
        {
            var dimension = context.Dimensions.FirstOrDefault(i => i.HasRole(role));
            if (dimension == null)
                return Enumerable.Empty<DecisionKey>();
            var indices = dimension.Header
                .Select((item, index) => item.Role == role ? index : -1)
                .Where(i => i >= 0)
                .ToList();

            return context.Items
                .SelectMany(i =>
                {
                    var paths = i.GetDimensionPaths(dimension.Id).AsReadOnly();
                    return indices.SelectMany(index => paths.Select(path => path[index]));
                })
                .Distinct();
        }

        /// <summary>
        /// Maps the internal grouping form to the public aggregate form; any value other than the
        /// two listed throws.
        /// </summary>
        private static TableAggregateForm ToAggregateForm(PerDecisionForm form)
        {
            return form switch
            {
                PerDecisionForm.WholeTable => TableAggregateForm.WholeTable,
                PerDecisionForm.NamedKey => TableAggregateForm.Named,
                _ => throw new ArgumentOutOfRangeException(nameof(form), $"Value not supported: {form}.")
            };
        }

        /// <summary>
        /// Performs one analysis. The constructor precomputes the per-output-key groups and the
        /// template definition, and all later passes read them.
        /// </summary>
        private class TableAnalyser
        {
            private readonly TableAnalysisContext _context;
            private readonly DataSpaceContext _space;
            private readonly IAnalyzer _analyzer;
            private readonly IReadOnlyList<AggregatePerDecisionKey> _perOutputKey;
            private readonly TemplateDefinition _template;

            public TableAnalyser(TableAnalysisContext context, DataSpaceContext dataSpaceContext, IAnalyzer analyzer)
            {
                _context = context;
                _space = dataSpaceContext;
                _analyzer = analyzer;
                // Materialized here so the grouping and its key resolution against the schema run
                // once, not on every enumeration.
                _perOutputKey = GroupAggregatesPerOutputKey(context)
                    .ToList();
                _template = BuildTemplateDefinition(context);
            }

            /// <summary>
            /// Table-level errors are gathered separately and returned as the result's own error
            /// list. Aggregates are grouped by name, keeping only the first of each group, with a
            /// duplicate error when the group has more than one member.
            /// </summary>
            public AggregateAnalysisResult FindAggregates()
            {
                var tableErrors = FindTableLevelErrors(_context)
                    .ToList();

                return new AggregateAnalysisResult(FindInternal().GroupBy(i=>i.Name).Select(i =>
                {
                    var item = i.First();
                    if (i.Count() > 1)
                        return item.WithError(Lang.TableAnalysisMultipleAggregateDefinitions.Replace("%name%", i.Key));
                    return item;
                }).ToList(), tableErrors);

                // Chooses how far the analysis can go. Duplicate names stop it after the first
                // pass, because graph nodes are keyed by the aggregate's output path. An empty
                // result stops it too.
                IEnumerable<AggregateAnalysisData> FindInternal()
                {
                    var results = FindAggregatesFirstPass(_context).ToList();
                    // The set keeps each name once, so a count below the number of results means
                    // at least two aggregates share a name.
                    var duplicateOutputNames = results.Select(i=>i.Name).ToHashSet();
                    if (duplicateOutputNames.Count != results.Count)
                        return results;
                    if (results.Count == 0)
                        return Enumerable.Empty<AggregateAnalysisData>();
                    // Each aggregate becomes a node identified by and producing OutputPath
                    // combined with its name, and consuming its Input paths; an aggregate depends
                    // on another when one of its inputs equals that output path.
                    var nodes = results.FromParentRelationWithManyOutputs(i => AggregatePath.Combine(_context.OutputPath, i.Name), i => new [] { AggregatePath.Combine(_context.OutputPath, i.Name) }, i => i.Input)
                        .ToList();
                    // Every aggregate inside a cycle is flagged and the others are returned
                    // unchanged; layering is skipped because a cycle has no valid order.
                    var cycle = nodes.FindCycledNodes().Unwrap().ToHashSet();
                    if (cycle.Count > 0)
                        return results.Select(i => cycle.Contains(i) ? i.WithError(Lang.TableAnalysisCyclePart.Replace("%name%", i.Name)) : i);
                    var inLayers = nodes.GroupInLayers()
                        .ToList();
                    // With at most one layer the first-pass results are returned as they are; only
                    // several layers lead to the second pass.
                    if (inLayers.Count <= 1)
                        return results;
                    return FindAggregatesSecondPass(inLayers);
                }
            }

            /// <summary>
            /// Yields localized messages lazily for problems with the table layout itself. These
            /// are unnamed or duplicated template columns, duplicated input fields, more than one
            /// output dimension or output key, more than one template dimension, and output keys
            /// without a name.
            /// </summary>
            private IEnumerable<string> FindTableLevelErrors(TableAnalysisContext context)
            {
                if (_template.TemplateItems.Any(i => string.IsNullOrEmpty(i.Name)))
                    yield return Lang.TableAnalysisUnknamedTemplatedColumns;

                var duplicateTemplated = _template.TemplateItems.Where(i => !string.IsNullOrEmpty(i.Name))
                    .GroupBy(i => i.Name, i => i.Name)
                    .Where(i => i.Count() > 1)
                    .Select(i => i.Key);
                foreach (var field in duplicateTemplated)
                    yield return Lang.TableAnalysisDuplicateTemplateField.Replace("%field%", field);

                // Checked per dimension, after resolving each input name against the input path,
                // so two headers resolving to the same full path count as duplicates.
                var duplicateInput = context.Dimensions.SelectMany(i=>YieldDuplicates(i.Header));
                foreach (var field in duplicateInput)
                    yield return field;

                var outputDimensions = context.Dimensions.Where(i => i.HasRole(KeyRole.Output)).ToList();
                if (outputDimensions.Count > 1)
                    yield return Lang.TableAnalysisMultipleOutputDimensions;

                // Counts output headers across all output dimensions, so two output columns in one
                // dimension are reported even when only one dimension has the role.
                if (outputDimensions.SelectMany(i => i.Header).Count(i => i.Role == KeyRole.Output) > 1)
                    yield return Lang.TableAnalysisMultipleOutputKeys;

                if (context.Dimensions.Count(i=>i.HasRole(KeyRole.Template)) > 1)
                    yield return Lang.TableAnalysisTemplatedDimensionInconsistency;

                // An output key whose value is null also produces an empty name here and is
                // reported as unnamed.
                if (context.Dimensions.SelectMany(YieldOutputNames).Where(i => string.IsNullOrEmpty(i)).Any())
                    yield return Lang.TableAnalysisUnnamedAggregate;
            }

            /// <summary>
            /// Uses the first Output header of the dimension and returns the text of every key
            /// value at that level of the key tree; a dimension without one yields nothing.
            /// </summary>
            private static IEnumerable<string> YieldOutputNames(TableDimension dimension)
            {
                var indexOf = dimension.Header.IndexWhere(i => i.Role == KeyRole.Output);
                if (indexOf < 0)
                    return Enumerable.Empty<string>();
                var output = DecisionTableTraversion.YieldLevel(dimension.KeyValues, indexOf)
                    .Select(i => i.Value?.ToString());
                return output;
            }

            /// <summary>
            /// Only named Input headers are compared; each full path that occurs more than once
            /// produces one message.
            /// </summary>
            private IEnumerable<string> YieldDuplicates(IEnumerable<DecisionKeyHeader> dimension)
            {
                return dimension.Where(i => !string.IsNullOrEmpty(i.Name) && i.Role == KeyRole.Input)
                    .Select(i => AggregatePath.GetFullPath(i.Name, _context.InputPath))
                    .GroupBy(i => i)
                    .Where(i => i.Count() > 1)
                    .Select(i => Lang.TableAnalysisDuplicatedField.Replace("%field%", i.Key));
            }

            /// <summary>
            /// Re-analyzes layers in order so formulas can see aggregates of earlier layers. The
            /// schema is cloned, so fields added here stay out of the caller's data space; the
            /// expression provider is shared. This is an iterator: schema updates happen only as
            /// the caller enumerates.
            /// </summary>
            private IEnumerable<AggregateAnalysisData> FindAggregatesSecondPass(IReadOnlyCollection<NodeLayer<AggregateAnalysisData>> layers)
            {
                var clone = new DataSpaceContext
                    {
                        SchemaSpec = _space.SchemaSpec.Clone(),
                        ExpressionProvider = _space.ExpressionProvider
                    };
                var root = clone.SchemaSpec.RootRecord.ToWorkingRecord();

                var outputPath = _context.OutputPath;
                // One templated item per template origin name across all layers, initially typed
                // by the first instance found; its type is refreshed after each layer so later
                // layers analyze against the latest type.
                var templateParts = layers.SelectMany(i => i.Nodes.Unwrap())
                    .Where(i => i.Form == TableAggregateForm.TemplateInstance)
                    .DistinctBy(i => i.OriginName)
                    .ToDictionary(i => i.OriginName, i => new TemplatedItem
                    {
                        Name = i.OriginName,
                        Type = i.DefinedType ?? i.RuntimeType
                    });

                foreach (var layer in layers)
                {
                    // Rebuilt per layer so the analyzer sees the template columns plus the
                    // origin-name items with types updated by earlier layers.
                    var templatedFields = _template.TemplateItems.Concat(templateParts.Values)
                        .ToList();
                    var analyzedLayer = AnalyzeLayerSecondPass(layer.Nodes.Unwrap(), clone, templatedFields).ToList();
                    var grpList = analyzedLayer.Where(i => i.Form == TableAggregateForm.TemplateInstance)
                        .GroupBy(i => i.OriginName);
                    // Each origin name takes the defined type, or else the runtime type, of its
                    // first instance in this layer; the dictionary lookup succeeds because the
                    // keys come from all layers' template instances.
                    foreach (var grp in grpList)
                    {
                        var first = grp.First();
                        var part = templateParts[grp.Key];
                        part.Type = first.DefinedType ?? first.RuntimeType;
                    }
                        
                    foreach (var data in analyzedLayer)
                    {
                        // The defined type wins over the runtime type when choosing the schema
                        // field type.
                        var vtsType = VtsTypes.FromAggregateDataTypeOrString(data.DefinedType ?? data.RuntimeType);
                        var fieldSpec = new FieldSpec
                        {
                            Name = data.Name,
                            Mandatory = vtsType.Mandatory,
                            Type = vtsType.VtsType
                        };
                        // Registers the aggregate as a field under the output path in the working
                        // record of the cloned schema before the next layer is analyzed against
                        // that clone.
                        root.AddOrUpdateField(fieldSpec, outputPath);
                        yield return data;
                    }
                }
            }

            /// <summary>
            /// Analyzes each output-key group that has at least one formula; keys with no items
            /// produce no aggregate. When a template exists, the analyzer also receives the named
            /// template columns once each, plus one templated item per output key, so formulas may
            /// reference other aggregates as template parts.
            /// </summary>
            private IEnumerable<AggregateAnalysisData> FindAggregatesFirstPass(TableAnalysisContext context)
            {
                IReadOnlyList<TemplatedItem> templatedFields = _template.IsEmpty
                    ? Array.Empty<TemplatedItem>()
                    : _template.TemplateItems
                                .Where(i => !string.IsNullOrEmpty(i.Name)).DistinctBy(i => i.Name)
                                .Concat(_perOutputKey.Select(i => new TemplatedItem
                                {
                                    Name = i.Name,
                                    Type = i.ProposedDataType ?? DefaultTemplateFieldType
                                })).AsReadOnly();
                var analyzedAggregates = _perOutputKey.Where(agg=> agg.Formulas.Count > 0)
                    .Select(aggr =>
                    {
                        // Every formula variant of the aggregate is analyzed separately, keeping
                        // its raw text, input key binding, binding errors and template binding
                        // together.
                        var raw = aggr.Formulas
                            .Select(f => (Analysis: AnalyzeFormula(f.Formula, _space, templatedFields), Raw: f.Formula, Binding: f.KeyBinding, BindingErorrs: f.BindingErorrs, Template: f.TemplateBinding))
                            .ToList();

                        var dependencies = raw.SelectMany(i => i.Analysis.Dependencies);
                        // Analysis and binding errors get the aggregate name appended, e.g. a
                        // message "X" for aggregate "Price" becomes "X (Price)".
                        var errors = raw.SelectMany(variant => variant.Analysis.Errors.Concat(variant.BindingErorrs))
                            .Select(error => error + $" ({aggr.Name})")
                            .ToList();

                        return new TemplatedAggregateAnalysisData
                        {
                            Name = aggr.Name,
                            OriginName = aggr.Name,
                            Form = ToAggregateForm(aggr.Form),
                            Errors = errors,
                            RuntimeType = raw[0].Analysis.OutputType,
                            DefinedType = aggr.ProposedDataType,
                            TemplateBoundFormulas = raw.Select(i => i.Analysis.ToAnalyzedFormula(i.Raw, i.Binding, i.Template)).ToList(),
                            SourceKeys = aggr.SourceKeys,
                            Input = InputHeaderNames()
                                .Concat(dependencies)
                                .Select(input => AggregatePath.GetFullPath(input, _context.InputPath))
                                .Distinct()
                                .ToList()
                        };
                    }).ToList();

                // Without a template the partial aggregates are final; otherwise they are only
                // blueprints for the expansion.
                return _template.IsEmpty ? analyzedAggregates : ExpandTemplate(analyzedAggregates);
            }

            /// <summary>
            /// Aggregates without analyzed formulas pass through unchanged. The others are
            /// re-analyzed against the given space. An aggregate is kept as is when its first
            /// formula's type is unchanged and there are no errors. Otherwise it is rebuilt with
            /// the new type, the new formulas and only the new errors, so earlier errors such as
            /// template value errors are not carried over.
            /// </summary>
            private IEnumerable<AggregateAnalysisData> AnalyzeLayerSecondPass(IEnumerable<AggregateAnalysisData> layer, 
                DataSpaceContext space,
                IReadOnlyCollection<TemplatedItem> templatedItems)
            {
                foreach (var data in layer)
                {
                    if (data.AnalyzedFormulas.Count == 0)
                    {
                        yield return data;
                        continue;
                    }

                    var raw = data.AnalyzedFormulas
                        .Select(f => (Raw: f.RawForm, Analysis: AnalyzeFormula(f.RawForm, space, templatedItems), Binding: f.KeyBinding))
                        .ToList();
                    var errors = raw.SelectMany(i => i.Analysis.Errors).ToList();
                    var dataType = raw[0].Analysis.OutputType;
                    if (data.RuntimeType == dataType && errors.Count <= 0)
                    {
                        yield return data;
                        continue;
                    }
                    yield return new AggregateAnalysisData
                    {
                        Name = data.Name,
                        OriginName = data.OriginName,
                        Form = data.Form,
                        RuntimeType = dataType,
                        DefinedType = data.DefinedType,
                        AnalyzedFormulas = raw.Select(i => i.Analysis.ToAnalyzedFormula(i.Raw, i.Binding)).ToList(),
                        SourceKeys = data.SourceKeys,
                        Input = data.Input,
                        Errors = errors.Select(error => error + $" ({data.Name})").ToList()
                    };
                }
            }

            /// <summary>
            /// The root path is always the table's input path; only the schema and expression
            /// provider vary by pass (original space first, cloned space second).
            /// </summary>
            private AnalysisResult AnalyzeFormula(string formula, DataSpaceContext space, IReadOnlyCollection<TemplatedItem> templatedFields)
            {
                var input = new AnalysisInput
                {
                    Formula = formula,
                    RootPath = _context.InputPath,
                    Schema = space.SchemaSpec,
                    ExpressionProvider = space.ExpressionProvider,
                    TemplatedFields = templatedFields
                };
                return _analyzer.Analyze(input);
            }

            /// <summary>
            /// Raw names, not full paths, of every named Input header in all dimensions; callers
            /// resolve and deduplicate them.
            /// </summary>
            private IEnumerable<string> InputHeaderNames()
            {
                return _context.Dimensions.SelectMany(i => i.Header)
                    .Where(i => i.Role == KeyRole.Input && !string.IsNullOrWhiteSpace(i.Name))
                    .Select(i => i.Name)
                    .ToList();
            }

            /// <summary>
            /// Template values come from the first template dimension. Each full path of its key
            /// tree is reduced to the keys at template header positions. For example, header
            /// [Template Region, Input Age] with paths [EU,18], [EU,65], [US,18] gives [EU], [EU],
            /// [US]; repeated values are not merged here.
            /// </summary>
            private TemplateDefinition BuildTemplateDefinition(TableAnalysisContext context)
            {
                var dimension = context.Dimensions.FirstOrDefault(i => i.HasRole(KeyRole.Template));
                if (dimension == null)
                    return TemplateDefinition.Empty();

                var header = dimension.Header;
                var templates = header.Select((item, index) => new { Item = item, Index = index })
                    .Where(i => i.Item.Role == KeyRole.Template)
                    .ToList();
                var templateValues = dimension.KeyValues.SelectMany(i => i.ValueTree())
                    .ToList()
                    .Select(fullPath => new DecisionKeyPath<DecisionKey>
                    {
                        Keys = templates.Select(tplHeader => fullPath[tplHeader.Index]).ToList()
                    })
                    .ToList();
                var templatedFields = templates.Select(i => new TemplatedItem
                {
                    Name = i.Item.Name,
                    Type = i.Item.TemplateDataType,
                    IsTableColumn = true
                }).ToList();

                return new TemplateDefinition
                {
                    TemplateValues = templateValues,
                    TemplateKeys = templates.Select(i => i.Item).ToList(),
                    TemplateItems = templatedFields,
                    Naming = (name, keys) => name + string.Concat(keys)
                };
            }

            /// <summary>
            /// Without an output dimension the whole table is one aggregate named after the table.
            /// Otherwise each non-empty key value at the first output header becomes one aggregate
            /// holding the items whose keys include it. Each formula is bound to its resolved input
            /// keys and its template keys.
            /// </summary>
            private IEnumerable<AggregatePerDecisionKey> GroupAggregatesPerOutputKey(TableAnalysisContext context)
            {
                var outputDimension = context.Dimensions.FirstOrDefault(i => i.HasRole(KeyRole.Output));

                if (outputDimension == null)
                {
                    return new[] { new AggregatePerDecisionKey
                        {
                            Formulas = context.Items.Select(i => new FormulaKeyBinding
                            {
                                Formula = i.TypedValue,
                                KeyBinding = FindInputKeys(i),
                                TemplateBinding = FindTemplateKeys(i)
                            }).ToList(),
                            Form = PerDecisionForm.WholeTable,
                            Name = context.TableName,
                            ProposedDataType = context.TableDataType,
                            SourceKeys = Array.Empty<DecisionKey>()
                        } };
                }

                var outputKeyHeader = outputDimension.Header.First(i => i.Role == KeyRole.Output);

                var keys = YieldKeyValuesFor(outputKeyHeader)
                    .Where(key => !string.IsNullOrEmpty(key.Value?.ToString()))
                    .ToList();

                // Binds each Input key of an item to a field: the header name is resolved to a
                // full path, and the key's value is converted to that field's type, carrying any
                // error alongside.
                KeyDimensions<DecisionKeyValue> FindInputKeys(DecisionValue value)
                {
                    return FindKeysForValue(value,
                        (header, key) =>
                        {
                            var fieldPath = !string.IsNullOrEmpty(header.Name) ? AggregatePath.GetFullPath(header.Name, context.InputPath) : null;
                            var (resolvedValue, valueError) = ResolveFieldValue(key, header, fieldPath);
                            return new DecisionKeyValue
                            {
                                Key = key,
                                Path = fieldPath,
                                Value = resolvedValue,
                                Error = valueError
                            };
                        }, KeyRole.Input);
                }

                // Template keys are kept as they are, since they are substituted later rather than
                // resolved against the schema.
                KeyDimensions<DecisionKey> FindTemplateKeys(DecisionValue value)
                {
                    return FindKeysForValue(value,
                        (_, key) => key, KeyRole.Template);
                }

                IEnumerable<FormulaKeyBinding> GroupFormulas(DecisionKey outputKey)
                {
                    return context.Items.Where(i => i.AllKeys.Contains(outputKey))
                        .Select(i => new FormulaKeyBinding
                        {
                            Formula = i.TypedValue,
                            KeyBinding = FindInputKeys(i),
                            TemplateBinding = FindTemplateKeys(i)
                        });
                }

                // Evaluated lazily; the constructor's ToList fixes the groups. The aggregate's
                // name is the key's text and its proposed type is the key's data type.
                return keys.Select(outputKey => new AggregatePerDecisionKey
                {
                    Formulas = GroupFormulas(outputKey).ToList(),
                    Form = PerDecisionForm.NamedKey,
                    Name = outputKey.Value.ToString(),
                    ProposedDataType = outputKey.DataType,
                    SourceKeys = new[] { outputKey }
                });
            }

            /// <summary>
            /// Checks in order and returns at the first failure with a null value: unnamed header,
            /// path not resolving to a field, field type without an aggregate type, key value not
            /// convertible. Otherwise it returns the converted value with no error.
            /// </summary>
            private (object Value, string Error) ResolveFieldValue(DecisionKey key, DecisionKeyHeader header, string fieldPath)
            {
                if (string.IsNullOrEmpty(fieldPath))
                    return (null, Lang.TableAnalysisUnnamedInput);
                if (_space.SchemaSpec.RootRecord.ResolveElement(new SchemaPath(fieldPath), false, false, null) is not FieldSpec field)
                    return (null, Lang.TableAnalysisDataSpaceFieldMissing.Replace("%field%", fieldPath.ToString()));
                var type = VtsTypes.ToAggregateDataTypeOrNull(field);
                if (!type.HasValue)
                    return (null, Lang.TableAnalysisInvalidFieldType.Replace("%field%", fieldPath.ToString()).Replace("%type%", field.Type.ToString()));
                if (!DataConversion.TryConvert(key.Value, type.Value, out var value))
                    return (null, Lang.TableAnalysisInvalidFieldValue.Replace("%value%", key.Value?.ToString()).Replace("%key%", header.Name));
                return (value, null);
            }

            /// <summary>
            /// For every table dimension, takes the value's paths there and keeps the keys at
            /// positions whose header has the requested role, mapped through the selector.
            /// Dimensions without such headers are dropped from the result.
            /// </summary>
            private KeyDimensions<TKey> FindKeysForValue<TKey>(DecisionValue value, Func<DecisionKeyHeader, DecisionKey, TKey> selector, KeyRole role)
                where TKey : IDecisionKey
            {
                // XOR of key hashes ignores key order, so paths holding the same keys in any order
                // are treated as one when deduplicating.
                static int ValueHash(IEnumerable<DecisionKey> values)
                {
                    return values.Aggregate(0, (hash, current) => hash ^ current.GetHashCode());
                }

                // For example, header [Input A, Template T, Input B] with role Input gives indices
                // [0, 2], and path [5, x, 7] becomes selector(A, 5), selector(B, 7).
                IEnumerable<DecisionKeyPath<TKey>> SelectPaths(IReadOnlyList<DecisionKeyHeader> header, IEnumerable<List<DecisionKey>> paths)
                {
                    var indices = Enumerable.Range(0, header.Count)
                        .Where(i => header[i].Role == role)
                        .ToList();
                    if (indices.Count <= 0)
                        return Enumerable.Empty<DecisionKeyPath<TKey>>();
                    return paths.Select(path => new DecisionKeyPath<TKey>
                    {
                        Keys = indices.Select(i => selector(header[i], path[i])).ToList()
                    });
                }

                var bindings = _context.Dimensions.Select(dimension => new DimensionBinding<TKey>
                {
                    AlternativePaths = SelectPaths(dimension.Header, value.GetDimensionPaths(dimension.Id).DistinctBy(ValueHash)).ToList()
                });
                return new KeyDimensions<TKey>
                {
                    Dimensions = bindings.Where(i => i.AlternativePaths.Count > 0).ToList()
                };
            }

            /// <summary>
            /// Finds the dimension containing the header, then locates its position by reference
            /// and returns all key values at that level.
            /// </summary>
            private IEnumerable<DecisionKey> YieldKeyValuesFor(DecisionKeyHeader header)
            {
                var dimension = _context.Dimensions.First(i => i.Header.Contains(header));
                return DecisionTableTraversion.YieldLevel(dimension.KeyValues, dimension.Header.IndexWhere(i => ReferenceEquals(i, header)));
            }

            /// <summary>
            /// Builds one concrete aggregate for every template value and every partial aggregate,
            /// template values outermost. Combinations with an empty key name are dropped. Other
            /// aggregates are referenced by root-relative paths such as "\Rate", and template
            /// columns by paths such as "\Region".
            /// </summary>
            private IEnumerable<AggregateAnalysisData> ExpandTemplate(IReadOnlyCollection<TemplatedAggregateAnalysisData> partials)
            {
                var templatedDependencies = partials.Select(i=>(Name: i.Name, Path: AggregatePath.Combine("\\", i.Name), RuntimeType: i.RuntimeType)).ToList();
                var templatePaths = _template.TemplateItems.Select(i => AggregatePath.Combine("\\", i.Name)).ToHashSet();
                var headerNames = InputHeaderNames();

                return _template.TemplateValues
                    .SelectMany(tplValue=>partials, Expand)
                    .Where(i => i != null);

                // Instantiates one aggregate for one template value. It substitutes parsed
                // template values, redirects dependencies on other templated aggregates to their
                // instances for the same value, and keeps only formulas whose template binding
                // covers this value.
                AggregateAnalysisData Expand(DecisionKeyPath<DecisionKey> tplValue, TemplatedAggregateAnalysisData aggregate)
                {
                    var tplPath = tplValue;
                    var tplNames = tplPath.Keys.Select(i => string.IsNullOrEmpty(i.TemplatedName) ? i.Value?.ToString() : i.TemplatedName).ToList();
                    // A key without a templated name or value text cannot form an instance name,
                    // so the combination yields no aggregate.
                    if (tplNames.Any(string.IsNullOrEmpty))
                        return null;

                    // Template headers and key values are paired by position; each value is parsed
                    // with its header's template data type.
                    var tplPairs = _template.TemplateKeys.Zip(tplPath.Keys,
                            (key, value) => (Name: key.Name, TemplateDataType: key.TemplateDataType, RawValue: value.Value, Value: DataParsing.ParseOrNull(value.Value?.ToString(), key.TemplateDataType)))
                        .ToList();
                    var tplFields = tplPairs.Where(i => i.Value != null)
                        .Select(i => new TemplatedKeyInstance
                        {
                            DataType = i.TemplateDataType,
                            TemplateName = i.Name,
                            TemplateValue = i.Value
                        }).ToList();
                    // Values that fail to parse become errors on the instance instead of template
                    // fields.
                    var tplErrors = tplPairs.Where(i => i.Value == null)
                        .Select(i => Lang.TableAnalysisInvalidTemplateValue.Replace("%value%", i.RawValue?.ToString()).Replace("%template%", i.Name));
                    // Maps each aggregate reference to the instance for this template value, e.g.
                    // "\Rate" with names ["EU"] maps to the full output path of "RateEU".
                    var dependencyReplacements = templatedDependencies.DistinctBy(i => i.Path).ToDictionary(i => i.Path, i => new { TemplateName = i.Name, i.RuntimeType, InstantiatedPath = AggregatePath.GetFullPath(_template.Naming(i.Name, tplNames), _context.OutputPath) });

                    var templateAggrs = aggregate.TemplateBoundFormulas.Where(i => i.TemplateBinding.HasPath(tplPath))
                        .Select(analyzedFormula =>
                        {
                            var templateAggregateInstances = analyzedFormula.Dependencies.Select(i => dependencyReplacements.GetIfPresent(i))
                                .Where(i => i != null)
                                .MarkNotNull()
                                .Select(i => new TemplateAggregateInstance
                                {
                                    TemplateName = i.TemplateName,
                                    InstantiatedName = AggregatePath.GetLocalName(i.InstantiatedPath),
                                    Type = i.RuntimeType
                                })
                                .ToList();

                            var tplContext = new FormulaTemplatingContext
                            {
                                TemplateFields = tplFields,
                                TemplateAggregates = templateAggregateInstances
                            };
                            var formula = analyzedFormula.WithTemplatingContext(tplContext);
                            // Template column paths are removed from the dependencies because they
                            // are substituted values; references to other aggregates are replaced
                            // by their instantiated paths.
                            return formula.WithDependencies(analyzedFormula.Dependencies
                                .Where(dep => !templatePaths.Contains(dep))
                                .Select(dep => dependencyReplacements.TryGetValue(dep, out var info) ? info.InstantiatedPath : dep));
                        }).ToList();
                    var templatedDependency = templateAggrs.SelectMany(j => j.Dependencies);
                    var inputDeps = headerNames
                        .Concat(templatedDependency)
                        .Select(input => AggregatePath.GetFullPath(input, _context.InputPath))
                        .Distinct()
                        .ToList();
                    // An instance whose template value matches none of the formula bindings is
                    // still returned, with an empty formula list.
                    return new AggregateAnalysisData
                        {
                            Name = _template.Naming(aggregate.Name, tplNames),
                            OriginName = aggregate.Name,
                            RuntimeType = aggregate.RuntimeType,
                            AnalyzedFormulas = templateAggrs,
                            SourceKeys = aggregate.SourceKeys,
                            DefinedType = aggregate.DefinedType,
                            Errors = aggregate.Errors.Concat(tplErrors).ToList(),
                            Input = inputDeps,
                            Form = TableAggregateForm.TemplateInstance
                        };
                }

            }
        }

        /// <summary>
        /// Intermediate grouping: the formulas bound to one output key, or to the whole table, with
        /// the proposed type and the keys it came from.
        /// </summary>
        private class AggregatePerDecisionKey
        {
            public IReadOnlyList<FormulaKeyBinding> Formulas { get; set; }

            public string Name { get; set; }

            public PerDecisionForm Form { get; set; }

            public AggregateDataTypeInfo? ProposedDataType { get; set; }

            public IReadOnlyList<DecisionKey> SourceKeys { get; set; }
        }

        /// <summary>
        /// WholeTable applies when the table has no output dimension; NamedKey gives one group per
        /// output key value.
        /// </summary>
        private enum PerDecisionForm
        {
            WholeTable,
            NamedKey
        }
    }


}
