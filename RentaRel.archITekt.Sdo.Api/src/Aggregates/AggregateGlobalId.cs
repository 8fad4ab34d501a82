using System;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// Identifies an aggregate across data spaces: its data space and its full path there.
  /// </summary>
  public struct AggregateGlobalId : IEquatable<AggregateGlobalId>, IComparable<AggregateGlobalId> {
    /// <summary>
    /// Creates the id of the aggregate at <paramref name="a_fullPath"/> in <paramref name="a_dataSpace"/>.
    /// </summary>
    public AggregateGlobalId(string a_dataSpace, string a_fullPath) {
      DataSpace = a_dataSpace;
      FullPath = a_fullPath;
    }

    /// <summary>
    /// Gets the data space name.
    /// </summary>
    public string DataSpace { get; }

    /// <summary>
    /// Gets the rooted aggregate path in the data space.
    /// </summary>
    public string FullPath { get; }

    /// <summary>
    /// Gets the last part of the path.
    /// </summary>
    public string Name => AggregatePath.GetLocalName(FullPath);

    public bool Equals(AggregateGlobalId a_other) {
      return string.Equals(DataSpace, a_other.DataSpace, StringComparison.Ordinal)
        && string.Equals(FullPath, a_other.FullPath, StringComparison.Ordinal);
    }

    public override bool Equals(object a_obj) => a_obj is AggregateGlobalId other && Equals(other);

    public override int GetHashCode() => ((DataSpace ?? "").GetHashCode() * 397) ^ (FullPath ?? "").GetHashCode();

    public int CompareTo(AggregateGlobalId a_other) => string.CompareOrdinal(ToString(), a_other.ToString());

    public static bool operator ==(AggregateGlobalId a_left, AggregateGlobalId a_right) => a_left.Equals(a_right);

    public static bool operator !=(AggregateGlobalId a_left, AggregateGlobalId a_right) => !a_left.Equals(a_right);

    /// <summary>
    /// Written as "space:path".
    /// </summary>
    public override string ToString() => DataSpace + ":" + FullPath;
  }
}
