/*
 * Describes one column of an aggregate list (name, position, visibility, grouping, sort
 * directions, filter and width) as XML attributes on one element, and gives it value equality over
 * all of those settings. Each optional setting has a ShouldSerialize method, so XmlSerializer
 * writes it only when it differs from its default. The width is written through the string
 * property WidthXml. Two definitions are equal only when every setting matches, with the nested
 * filter and width compared by their own Equals.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using JetBrains.Annotations;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.Definition
{
    [Serializable]
    public sealed class ColumnDefinition : IEquatable<ColumnDefinition>
    {
        /// <summary>
        /// Defaults to true, so a column is visible unless told otherwise. ShouldSerializeIsVisible
        /// writes the attribute only for hidden columns, so a missing attribute reads back as
        /// visible.
        /// </summary>
        [XmlAttribute] public bool IsVisible { get; set; } = true;
        /// <summary>
        /// Parameterless and private, so code outside this class must supply a name.
        /// </summary>
        private ColumnDefinition() { }
        public ColumnDefinition(string name)
        {
            Name = name;
        }
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public int? Order { get; set; }
        public bool ShouldSerializeOrder() => Order != null;
        public bool ShouldSerializeIsVisible() => !IsVisible;
        [XmlAttribute]
        public bool IsGroup { get; set; }
        public bool ShouldSerializeIsGroup() => IsGroup;
        [XmlAttribute("GroupSortDirection")]
        public ListSortDirection? GroupSortDirection { get; set; }
        public bool ShouldSerializeGroupSortDirection() => GroupSortDirection != null;
        [XmlAttribute("ColumnSortDirection")]
        public ListSortDirection? ColumnSortDirection { get; set; }
        public bool ShouldSerializeColumnSortDirection() => ColumnSortDirection != null;
        [XmlElement("FilterDefinition")]
        public FilterDefinition FilterDefinition { get; set; }

        public bool ShouldSerializeFilterDefinition() => FilterDefinition != null;

        [XmlIgnore]
        public ColumnWidth Width { get; set; }

        /// <summary>
        /// String form of Width for the Width attribute; a width of 120 pixels is written as "120,
        /// Pixel". On read, a string that TryParse rejects sets Width to null instead of throwing.
        /// </summary>
        [XmlAttribute("Width")]
        public string WidthXml
        {
            get => Width?.ToString();
            set => Width = ColumnWidth.TryParse(value);
        }
        public bool ShouldSerializeWidthXml() => Width != null;

        #region Equality members

        /// <summary>
        /// Compares all eight settings. Order and the sort directions are nullable, so null equals
        /// null but differs from any set value.
        /// </summary>
        public bool Equals(ColumnDefinition other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Name, other.Name) && Order == other.Order && IsVisible == other.IsVisible && IsGroup == other.IsGroup && GroupSortDirection == other.GroupSortDirection && ColumnSortDirection == other.ColumnSortDirection && Equals(FilterDefinition, other.FilterDefinition) && Equals(Width, other.Width);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ColumnDefinition) obj);
        }

        /// <summary>
        /// Unchecked, so the multiply by 397 wraps on overflow instead of throwing; null references
        /// add 0.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hashCode = (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Order.GetHashCode();
                hashCode = (hashCode * 397) ^ IsVisible.GetHashCode();
                hashCode = (hashCode * 397) ^ IsGroup.GetHashCode();
                hashCode = (hashCode * 397) ^ GroupSortDirection.GetHashCode();
                hashCode = (hashCode * 397) ^ ColumnSortDirection.GetHashCode();
                hashCode = (hashCode * 397) ^ (FilterDefinition != null ? FilterDefinition.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Width != null ? Width.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(ColumnDefinition left, ColumnDefinition right) {
            return Equals(left, right);
        }

        public static bool operator !=(ColumnDefinition left, ColumnDefinition right) {
            return !Equals(left, right);
        }

        #endregion

        public override string ToString() => $"{Name} | Ord: {Order} | Visible: {IsVisible} | Grouped: {IsGroup}, {GroupSortDirection} | Sort: {ColumnSortDirection} | Width: {Width} | Filter: {FilterDefinition}";
    }
}
