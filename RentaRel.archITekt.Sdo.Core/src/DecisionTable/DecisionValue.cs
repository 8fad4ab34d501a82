/*
 * Models one cell of a decision table: its typed text, an edited flag, and the lists of key paths
 * that place it along the top and left dimensions. Every setter returns early when the value is
 * unchanged and otherwise raises PropertyChanged. Path setters also announce the derived Paths and
 * AllKeys, since both are computed from the two lists. DescribeCoordinates turns the same lists
 * into a readable location string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Data;

namespace RentaRel.archITekt.Sdo.Core.DecisionTable
{
    public class DecisionValue : INotifyPropertyChanged
    {
        private string typedValue;
        private bool isEdited;

        private IList<List<DecisionKey>> topPaths;
        private IList<List<DecisionKey>> leftPaths;

        /// <summary>
        /// Keeps event subscribers out of binary serialization of the cell.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string TypedValue
        {
            get => typedValue;
            set
            {
                // Uses an ordinal, case-sensitive comparison, so a change in letter case alone
                // still counts as an edit and raises both events.
                if (string.Equals(typedValue, value, StringComparison.Ordinal)) return;

                typedValue = value;
                // TypedValueChanged handlers run before PropertyChanged subscribers see the new
                // text.
                OnTypedValueChanged();
                OnPropertyChanged(nameof(TypedValue));
            }
        }

        public event EventHandler<EventArgs> TypedValueChanged;

        private void OnTypedValueChanged()
        {
            TypedValueChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool IsEdited
        {
            get => isEdited;
            set
            {
                if (isEdited == value) return;
                isEdited = value;
                OnPropertyChanged(nameof(IsEdited));
            }
        }

        public override string ToString() => TypedValue;
        
        /// <summary>
        /// Flattens the keys of every zipped top/left pair, so it follows the same pairing rules as
        /// Paths.
        /// </summary>
        public IEnumerable<DecisionKey> AllKeys =>
            Paths.SelectMany(c => c.AllKeys);

        public IList<List<DecisionKey>> TopPaths
        {
            get => topPaths;
            set
            {
                // Unless the list type overrides Equals, this is a reference check: assigning a
                // new list with identical content still raises all three notifications.
                if (Equals(topPaths, value)) return;
                topPaths = value;
                OnPropertyChanged(nameof(Paths));
                OnPropertyChanged(nameof(AllKeys));
                OnPropertyChanged(nameof(TopPaths));
            }
        }

        public IList<List<DecisionKey>> LeftPaths
        {
            get => leftPaths;
            set
            {
                if (Equals(leftPaths, value)) return;
                leftPaths = value;
                OnPropertyChanged(nameof(Paths));
                OnPropertyChanged(nameof(AllKeys));
                OnPropertyChanged(nameof(LeftPaths));
            }
        }

        /// <summary>
        /// Pairs the i-th top path with the i-th left path; if the lists differ in length, Zip
        /// drops the unmatched tail of the longer one.
        /// </summary>
        public IEnumerable<ValuePath> Paths => TopPaths.Zip(LeftPaths, (h, v) => new ValuePath(h, v));

        public IEnumerable<List<DecisionKey>> GetDimensionPaths(int dimensionId)
        {
            // Dimension 0 is the top axis and 1 the left axis; any other id throws.
            switch (dimensionId)
            {
                case 0: return TopPaths;
                case 1: return LeftPaths;
                default: throw new ArgumentOutOfRangeException(nameof(dimensionId));
            }
        }
        
        public string DescribeCoordinates()
        {
            var sb = new System.Text.StringBuilder();
            // A missing list, an empty list or an empty first path all leave the left part empty.
            if (LeftPaths == null || LeftPaths.Count == 0 || LeftPaths[0].Count == 0)
            {
                sb.Append("");    
            }
            else
            {
                // Keys within a path are joined with " / " and paths with " , ", using each key's
                // Value; with left [[A, B]] and top [[X]] the result is "A / B; X".
                sb.Append(string.Join(" , ", LeftPaths.Select(p => string.Join(" / ", p.Select(pp => pp?.Value?.ToString())))));
            }

            // The separator is added only after a non-empty left part, so a cell with only top
            // keys yields just the top text.
            if (sb.Length > 0)
            {
                sb.Append("; ");
            }

            if (TopPaths == null || TopPaths.Count == 0 || TopPaths[0].Count == 0)
            {
                sb.Append("");
            }
            else
            {
                sb.Append(string.Join(" , ", TopPaths.Select(p => string.Join(" / ", p.Select(pp => pp?.Value?.ToString())))));
            }

            return sb.ToString();
        }
    }
}
