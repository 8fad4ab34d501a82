/*
 * Describes a dependency-graph node by name, group, data space and its input and output names,
 * with value equality over all five. Two descriptions are equal only when every string matches and
 * Input and Output hold the same strings in the same order. GetHashCode folds the same fields in
 * the same order, so equal descriptions hash alike.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Core.DependencyAnalysis;

namespace RentaRel.archITekt.Sdo.Core.Dependencies
{
    public class SdoNodeDescription : INodeDescription, IEquatable<SdoNodeDescription>
    {
        public string Name { get; set; }

        public string GroupName { get; set; }

        public string DataSpace { get; set; }

        public IReadOnlyCollection<string> Input { get; set; } = Array.Empty<string>();

        public IReadOnlyCollection<string> Output { get; set; } = Array.Empty<string>();

        public SdoNodeDescription(string dataSpace)
        {
            // DataSpace is required at construction. Input and Output start as empty arrays rather
            // than null.
            DataSpace = dataSpace ?? throw new ArgumentNullException(nameof(dataSpace));
        }

        public bool Equals(SdoNodeDescription other)
        {
            bool ListEquals(IReadOnlyCollection<string> a, IReadOnlyCollection<string> b)
            {
                // The same collection instance, such as two references to one shared empty array,
                // is equal without being enumerated.
                if (ReferenceEquals(a, b))
                    return true;
                if (a.Count != b.Count)
                    return false;
                if (a.Count == 0)
                    return true;
                // The counts already match, so both enumerators end together. The string
                // comparison is ordinal and depends on position, so ["a","b"] and ["b","a"]
                // differ.
                using (var e1 = a.GetEnumerator())
                using (var e2 = b.GetEnumerator())
                    while (e1.MoveNext() && e2.MoveNext())
                        if (e1.Current != e2.Current)
                            return false;
                return true;
            }

            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return string.Equals(Name, other.Name)
                   && string.Equals(GroupName, other.GroupName)
                   && ListEquals(Input, other.Input)
                && ListEquals(Output, other.Output)
                && string.Equals(DataSpace, other.DataSpace);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact runtime type must match, so an instance of a derived class never equals a
            // base-class instance.
            return obj.GetType() == GetType() && Equals((SdoNodeDescription)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Name or GroupName may be null, as Equals accepts nulls.
                var hashCode = Name?.GetHashCode() ?? 0;
                // Multiplying by 397 before each XOR makes a value's position matter, in line with
                // the order-sensitive list comparison.
                hashCode = (hashCode * 397) ^ (GroupName?.GetHashCode() ?? 0);
                foreach (var dependency in Input)
                    hashCode = (hashCode * 397) ^ dependency.GetHashCode();
                foreach (var dependency in Output)
                    hashCode = (hashCode * 397) ^ dependency.GetHashCode();
                hashCode = (hashCode * 397) ^ DataSpace.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(SdoNodeDescription left, SdoNodeDescription right)
        {
            // Calls the static object.Equals, which handles null on either side before reaching
            // Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(SdoNodeDescription left, SdoNodeDescription right)
        {
            return !Equals(left, right);
        }
    }
}
