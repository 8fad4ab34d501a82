/*
 * Holds the saved column layout and its parts: a set of column definitions, a column width with a
 * unit, and a column filter made of distinct values and up to two operator filters joined by a
 * logical operator. Each type supplies value equality, so two layouts can be compared setting by
 * setting. The width converts to and from comma-separated text for XML attributes. WidthAttribute
 * lets a property declare a default width, which ToColumnWidth turns into a ColumnWidth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.Definition
{
    /// <summary>
    /// Root of a saved column layout; each array item is written as its own ColumnsDefinition
    /// element.
    /// </summary>
    [Serializable]
    public class ColumnsDefinition : IEquatable<ColumnsDefinition>
    {
        [XmlElement("ColumnsDefinition")]
        [XmlSealedType(typeof(ColumnDefinition[]))]
        public ColumnDefinition[] ColumnDefinition { get; set; }

        #region Equality members

        /// <summary>
        /// Ignores column order: both arrays are sorted by Name and then compared item by item with
        /// ColumnDefinition.Equals. For example, [B, A] equals [A, B] when the two A's and the two
        /// B's match in every setting, but arrays of different lengths never match. A null array
        /// equals only another null array.
        /// </summary>
        public bool Equals(ColumnsDefinition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // object.Equals returns true here when both arrays are null or are the same instance,
            // before any sorting.
            if (Equals(this.ColumnDefinition, other.ColumnDefinition))
                return true;

            if (this.ColumnDefinition == null || other.ColumnDefinition == null)
                return false;

            // OrderBy is stable, so columns that share a name keep their original relative order
            // and must then match position by position.
            var collection1 = this.ColumnDefinition.OrderBy(i => i.Name);
            var collection2 = other.ColumnDefinition.OrderBy(i => i.Name);

            return collection1.SequenceEqual(collection2);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ColumnsDefinition)obj);
        }

        public override int GetHashCode() =>
            this.ColumnDefinition?.GetHashCode() ?? 0;

        public static bool operator ==(ColumnsDefinition left, ColumnsDefinition right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ColumnsDefinition left, ColumnsDefinition right)
        {
            return !Equals(left, right);
        }

        #endregion
    }

    [Serializable]
    public sealed class ColumnWidth : IEquatable<ColumnWidth>
    {
        public double Value { get; set; }
        public LengthUnitType UnitType { get; set; }

        public bool Equals(ColumnWidth other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Value.Equals(other.Value) && UnitType == other.UnitType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ColumnWidth) obj);
        }

        public override int GetHashCode() {
            unchecked {
                return (Value.GetHashCode() * 397) ^ (int) UnitType;
            }
        }

        public static bool operator ==(ColumnWidth left, ColumnWidth right) {
            return Equals(left, right);
        }

        public static bool operator !=(ColumnWidth left, ColumnWidth right) {
            return !Equals(left, right);
        }

        public override string ToString() => $"{Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {UnitType}";

        /// <summary>
        /// Parses the text ToString writes, such as "12.5, Pixel". The text must split into exactly
        /// two comma-separated parts: an invariant-culture number, then a LengthUnitType name after
        /// trimming. Any failure returns null rather than throwing. Because the split comes first,
        /// "1,000, Pixel" has three parts and is rejected, even though NumberStyles.Number would
        /// accept the thousands separator.
        /// </summary>
        public static ColumnWidth TryParse(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            var sections = value.Split(',');
            if (sections.Length != 2) return null;

            // The invariant culture makes '.' the decimal separator whatever the current culture
            // is, which matches the output of ToString.
            if (!double.TryParse(sections[0],
                System.Globalization.NumberStyles.Number,
                System.Globalization.CultureInfo.InvariantCulture,
                out var doubleValue)) return null;

            // Enum.TryParse without ignoreCase matches names case-sensitively, so "pixel" fails.
            // It also accepts a numeric string such as "1", even if no member has that value.
            if(!Enum.TryParse(sections[1].Trim(), out LengthUnitType unitType))return null;

            return new ColumnWidth { Value = doubleValue, UnitType = unitType };
        }
    }

    [Serializable]
    public sealed class FilterDefinition : IEquatable<FilterDefinition>
    {
        /// <summary>
        /// Starts with an empty DistinctValues list, so a new filter holds a null list only if one
        /// is assigned.
        /// </summary>
        public FilterDefinition()
        {
            DistinctValues = new List<object>();
        }

        [XmlElement("DistinctValues")]
        public List<object> DistinctValues { get; set; }

        [XmlElement("Filter1")]
        public FilterDescriptorProxy Filter1 { get; set; }
        [XmlElement("FieldFilterLogicalOperator")]
        public LogicalOperator FieldFilterLogicalOperator { get; set; }
        [XmlElement("Filter2")]
        public FilterDescriptorProxy Filter2 { get; set; }

        #region Equality members

        public bool Equals(FilterDefinition other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // The lists match if both are null, if they are the same instance, or if they hold
            // equal items in the same order. Unlike in ColumnsDefinition, order matters here, so
            // [1, 2] differs from [2, 1].
            var distinctValuesSame = Equals(this.DistinctValues, other.DistinctValues)
                                     || (this.DistinctValues != null && other.DistinctValues != null && this.DistinctValues.SequenceEqual(other.DistinctValues));

            return distinctValuesSame &&
                   Equals(Filter1, other.Filter1) &&
                   FieldFilterLogicalOperator == other.FieldFilterLogicalOperator &&
                   Equals(Filter2, other.Filter2);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Uses 'is' rather than an exact type check; the class is sealed, so the two checks
            // amount to the same thing.
            return obj is FilterDefinition && Equals((FilterDefinition) obj);
        }

        public override int GetHashCode() {
            unchecked {
                var hashCode = (DistinctValues != null ? DistinctValues.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Filter1 != null ? Filter1.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int) FieldFilterLogicalOperator;
                hashCode = (hashCode * 397) ^ (Filter2 != null ? Filter2.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(FilterDefinition left, FilterDefinition right) {
            return Equals(left, right);
        }

        public static bool operator !=(FilterDefinition left, FilterDefinition right) {
            return !Equals(left, right);
        }

        #endregion

        public override string ToString() => $"DistinctValues: '{string.Join(", ", this.DistinctValues)}', Filter1: {Filter1}, LogicalOperator: {FieldFilterLogicalOperator}, Filter2: {Filter2}";
    }

    /// <summary>
    /// One operator condition on a column value. Value is compared with object.Equals, so a boxed 5
    /// and a boxed 5L are not equal.
    /// </summary>
    [Serializable]
    public class FilterDescriptorProxy : IEquatable<FilterDescriptorProxy>
    {
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
        public bool IsCaseSensitive { get; set; }
        public override string ToString()
        {
            return $"Operator: {Operator}, Value: {Value}, IsCaseSensitive: {IsCaseSensitive}";
        }

        #region Equality members

        public bool Equals(FilterDescriptorProxy other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Operator == other.Operator && Equals(Value, other.Value) && IsCaseSensitive == other.IsCaseSensitive;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((FilterDescriptorProxy) obj);
        }

        public override int GetHashCode() {
            unchecked {
                var hashCode = (int) Operator;
                hashCode = (hashCode * 397) ^ (Value != null ? Value.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsCaseSensitive.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(FilterDescriptorProxy left, FilterDescriptorProxy right) {
            return Equals(left, right);
        }

        public static bool operator !=(FilterDescriptorProxy left, FilterDescriptorProxy right) {
            return !Equals(left, right);
        }

        #endregion
    }

    /// <summary>
    /// Declares a default width on a property. The unit defaults to Pixel, so [Width(80)] means 80
    /// pixels.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class WidthAttribute : Attribute
    {
        public WidthAttribute(double value, LengthUnitType unitType = LengthUnitType.Pixel)
        {
            Value = value;
            UnitType = unitType;
        }

        public double Value { get; }
        public LengthUnitType UnitType { get; }

        public ColumnWidth ToColumnWidth() => new ColumnWidth { UnitType = UnitType, Value = Value };
    }
}
