// Stands in for RentaRel.VersionServer.Query.Filtering.TypeFilter, the condition on a version's type.
using System;

namespace RentaRel.VersionServer.Query.Filtering {
  /// <summary>
  /// Matches versions of one type (compared without case and without a leading dot).
  /// </summary>
  public sealed class TypeFilter : Filter {
    private readonly string m_type;

    /// <summary>
    /// Initializes a new instance of the <see cref="TypeFilter"/> class.
    /// </summary>
    public TypeFilter(string a_type) {
      m_type = a_type.TrimStart('.');
    }

    /// <inheritdoc />
    public override bool IsMatch(VersionInfo a_version) {
      return string.Equals(a_version.Type, m_type, StringComparison.OrdinalIgnoreCase);
    }
  }
}
