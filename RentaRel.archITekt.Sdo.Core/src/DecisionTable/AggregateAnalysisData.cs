/*
 * Holds what decision-table analysis produced for one aggregate, and the key structures that
 * formulas bind to. AggregateAnalysisData can be turned into an Aggregate definition. Its With
 * methods return shallow copies with one field changed and leave the source object as it was. A
 * KeyDimensions value is a set of dimensions, each dimension offers alternative paths, and each
 * path is a list of keys. FormulaKeyBinding pairs a formula with such bindings and collects the
 * errors carried by its bound key values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Data;
using RentaRel.archITekt.Sdo.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    [DebuggerDisplay("{Name} ({RuntimeType})")]
    public class AggregateAnalysisData
    {
        public string Name { get; set; }
        public AggregateDataTypeInfo RuntimeType { get; set; }
        public AggregateDataTypeInfo? DefinedType { get; set; }
        public IReadOnlyList<string> Input { get; set; }
        public IReadOnlyCollection<string> Errors { get; set; }
        public IReadOnlyList<DecisionKey> SourceKeys { get; set; }
        public IReadOnlyCollection<AnalyzedFormula> AnalyzedFormulas { get; set; }
        public TableAggregateForm Form { get; set; }
        public string OriginName { get; set; }

        public Aggregate ToDefinedAggregate()
        {
            // The defined type is used when set; otherwise the runtime type is used. The hash
            // covers the name plus the formulas' canonical forms, sorted and joined with ";", so
            // formula order does not change it: name "A" with forms "y" and "x" hashes the text
            // "Ax;y". The description is the first non-empty one among the source keys, or null if
            // none has one.
            var result = new Aggregate
            {
                Name = Name,
                Type = DefinedType ?? RuntimeType,
                Input = Input.Select(i => new AggregateDependency(i)).ToList(),
                Hash = Hashing.Md5(
                    Name + string.Join(";", AnalyzedFormulas.Select(i => i.CanonicalForm).OrderBy(i => i))),
                Description = SourceKeys.Select(i => i.Description).FirstOrDefault(i => !string.IsNullOrEmpty(i))
            };
            return result;
        }

        public AggregateAnalysisData WithError(string error)
        {
            // MemberwiseClone is shallow, so the copy shares Input, SourceKeys and the formula
            // collection with the original. Only Errors is replaced, by a new list with the new
            // error first, so the original's errors stay untouched.
            var result = (AggregateAnalysisData) MemberwiseClone();
            result.Errors = new[] {error}.Concat(Errors).ToList();
            return result;
        }

        public AggregateAnalysisData WithName(string name)
        {
            var result = (AggregateAnalysisData) MemberwiseClone();
            result.Name = name;
            return result;
        }

        public AggregateAnalysisData WithErrors(IEnumerable<string> errors)
        {
            var result = (AggregateAnalysisData) MemberwiseClone();
            // The given errors come before the existing ones, and the sequence is enumerated once
            // into a new list.
            result.Errors = errors.Concat(Errors).ToList();
            return result;
        }
    }

    internal class TemplatedAggregateAnalysisData : AggregateAnalysisData
    {
        public IReadOnlyCollection<TemplateBoundAnalyzedFormula> TemplateBoundFormulas
        {
            // Each read builds a new list and casts every formula, so it throws
            // InvalidCastException if any formula is not a TemplateBoundAnalyzedFormula.
            get => AnalyzedFormulas.Cast<TemplateBoundAnalyzedFormula>().ToList();
            set => AnalyzedFormulas = value;
        }
    }

    [DebuggerDisplay("{Formula}")]
    public class FormulaKeyBinding
    {
        public string Formula { get; set; }
        public KeyDimensions<DecisionKeyValue> KeyBinding { get; set; }
        public KeyDimensions<DecisionKey> TemplateBinding { get; set; }

        /// <summary>
        /// Walks every key of every alternative path in every dimension and returns each non-empty
        /// error once.
        /// </summary>
        public IEnumerable<string> BindingErorrs => KeyBinding.Dimensions.SelectMany(i => i.AlternativePaths)
            .SelectMany(i => i.Keys).Select(i => i.Error).Where(i => !string.IsNullOrEmpty(i)).MarkNotNull().Distinct();
    }

    [DebuggerDisplay("{Path} {Value}")]
    public class DecisionKeyValue : IPathKeyValue, IDecisionKey
    {
        public DecisionKey Key { get; set; }
        public object Value { get; set; }
        public string Error { get; set; }
        public string Path { get; set; }

        public bool IsSameAs(object other)
        {
            var otherData = other as DecisionKeyValue;
            if (otherData == null)
                return false;
            // The key must be the very same instance, not merely an equal one.
            return otherData.Value == Value && ReferenceEquals(Key, otherData.Key);
        }
    }

    [DebuggerTypeProxy(typeof(KeyDimensionsView))]
    public class KeyDimensions<TKey> where TKey : IDecisionKey
    {
        public IReadOnlyCollection<DimensionBinding<TKey>> Dimensions { get; set; }

        public bool HasPath(DecisionKeyPath<TKey> path)
        {
            return Dimensions.Any(i => i.HasPath(path));
        }

        /// <summary>
        /// Also true when dimensions exist but every one of them is empty.
        /// </summary>
        public bool IsEmpty => Dimensions.Count == 0 || Dimensions.All(i => i.IsEmpty);
    }

    public static class KeyDimensions
    {
        public static KeyDimensions<TKey> Empty<TKey>() where TKey : IDecisionKey
        {
            return new KeyDimensions<TKey> {Dimensions = Array.Empty<DimensionBinding<TKey>>()};
        }

        public static KeyDimensions<TResult> Convert<TInput, TResult>(KeyDimensions<TInput> input) where TInput : TResult
            where TResult : IDecisionKey
        {
            // TInput derives from TResult, so casting each key cannot fail. Only the dimension,
            // path and key lists are rebuilt.
            return new KeyDimensions<TResult>
            {
                Dimensions = input.Dimensions.Select(dimension => new DimensionBinding<TResult>
                {
                    AlternativePaths = dimension.AlternativePaths.Select(path => new DecisionKeyPath<TResult>
                    {
                        Keys = path.Keys.Cast<TResult>().ToList()
                    }).ToList()
                }).ToList()
            };
        }
    }
}
