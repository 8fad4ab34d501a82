using System;

namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// A schema path an aggregate reads. Two dependencies are equal when their paths are.
  /// </summary>
  public class AggregateDependency : IEquatable<AggregateDependency>, IComparable<AggregateDependency> {
    /// <summary>
    /// Creates the dependency on <paramref name="a_fullPath"/>.
    /// </summary>
    public AggregateDependency(string a_fullPath) {
      FullPath = a_fullPath ?? throw new ArgumentNullException(nameof(a_fullPath));
    }

    /// <summary>
    /// Creates the dependency on <paramref name="a_fullPath"/>, whose value has type <paramref name="a_dataType"/>.
    /// </summary>
    public AggregateDependency(string a_fullPath, AggregateDataTypeInfo? a_dataType) : this(a_fullPath) {
      DataType = a_dataType;
    }

    /// <summary>
    /// Gets the path read.
    /// </summary>
    public string FullPath { get; }

    /// <summary>
    /// Gets or sets the type of the value read, when the dependency declares it.
    /// </summary>
    public AggregateDataTypeInfo? DataType { get; set; }

    /// <summary>
    /// Reads the text written by <see cref="ToString"/>.
    /// </summary>
    public static AggregateDependency Parse(string a_text) => new AggregateDependency(a_text);

    public bool Equals(AggregateDependency a_other) => a_other != null && string.Equals(FullPath, a_other.FullPath, StringComparison.Ordinal);

    public override bool Equals(object a_obj) => Equals(a_obj as AggregateDependency);

    public override int GetHashCode() => FullPath.GetHashCode();

    public int CompareTo(AggregateDependency a_other) => a_other == null ? 1 : string.CompareOrdinal(FullPath, a_other.FullPath);

    public override string ToString() => FullPath;

    /// <summary>
    /// A dependency stands for its path wherever a path is expected.
    /// </summary>
    public static implicit operator string(AggregateDependency a_dependency) => a_dependency?.FullPath;
  }
}
