/*
 * Models one node in a tree of decision table keys: a value with an optional data type, a
 * description, edit flags and child keys. All flattens the subtree and ValueTree lists every
 * root-to-leaf path. Property change notification is woven in through the
 * AddINotifyPropertyChangedInterface attribute, and by that library's naming convention
 * OnDataTypeChanged and OnTemplatedNameChanged run when DataType or TemplatedName changes, raising
 * Changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Immutable;
using System.Linq;
using PropertyChanged;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    [AddINotifyPropertyChangedInterface]
    public class DecisionKey : IDecisionKey
    {
        public DecisionKey(int id,
                           object value,
                           string description,
                           AggregateDataTypeInfo? dataType,
                           string templatedName,
                           IEnumerable<DecisionKey> children)
        {
            Value = value;
            DataType = dataType;
            Description = description;
            Id = id;
            TemplatedName = templatedName;
            // Children are copied into a new observable collection, so later changes to the passed
            // sequence do not reach this key, and a null children argument throws.
            Children = new ObservableCollection<DecisionKey>(children.ToList());
        }

        public int Id { get; set; }

        public bool IsEdited { get; set; }

        public bool IsTemplateValueEdited { get; set; }

        public bool IsAggregateName { get; set; }

        public bool IsTemplateValue { get; set; }

        public object Value { get; set; }

        public AggregateDataTypeInfo? DataType
        {
            get;
            set;
        }

        public string TemplatedName
        {
            get;
            set;
        }

        public event EventHandler<EventArgs> Changed;

        private void OnDataTypeChanged() =>
            Changed?.Invoke(this, EventArgs.Empty);

        private void OnTemplatedNameChanged() =>
            Changed?.Invoke(this, EventArgs.Empty);

        public AggregateDataTypeInfo? InferredType { get; set; }
        public string Description { get; set; }
        public ObservableCollection<DecisionKey> Children { get; set; }

        public IReadOnlyList<string> Errors { get; set; }

        /// <summary>
        /// Pre-order: the key itself comes first, then each child's subtree in turn. For root A
        /// with children B (which has child D) and C, this yields A, B, D, C.
        /// </summary>
        public IEnumerable<DecisionKey> All() =>
            new[] {this}.Concat(Children.SelectMany(j => j.All()));

        public IEnumerable<IReadOnlyList<DecisionKey>> ValueTree() => ValueTree(this, ImmutableList.Create<DecisionKey>());

        /// <summary>
        /// Each step extends an immutable path, so sibling branches share the parent prefix without
        /// seeing each other's additions. For A with children B and C this yields [A, B] and [A,
        /// C], and a key with no children yields just [itself].
        /// </summary>
        internal static IEnumerable<IReadOnlyList<DecisionKey>>
            ValueTree(DecisionKey current, ImmutableList<DecisionKey> parentPath)
        {
            var currentPath = parentPath.Add(current);
            if (current.Children.Count == 0)
            {
                yield return currentPath;
            }
            else
            {
                foreach (var childValue in current.Children.SelectMany(i => ValueTree(i, currentPath)))
                {
                    yield return childValue;
                }
            }
        }

        public override string ToString() => Value?.ToString() ?? "null";

        /// <summary>
        /// Identity is by reference, so two keys with equal values are still different keys.
        /// </summary>
        bool IDecisionKey.IsSameAs(object other) => ReferenceEquals(this, other);
    }
}
