// Stands in for VTS2.Base.Data.SchemaPath: what the form controls read of paths.
using System;
using System.Linq;

namespace VTS2.Base.Data {
  public partial class SchemaPath {
    /// <summary>
    /// Gets how many names the path has.
    /// </summary>
    public int Length => m_names.Length;

    /// <summary>
    /// The path without its first <paramref name="a_count"/> names, relative.
    /// </summary>
    public SchemaPath TrimStart(int a_count) => new SchemaPath(m_names.Skip(a_count).ToArray(), TreeName, false, PreferRecord);

    /// <summary>
    /// Whether the names (and data tree) are the same; <paramref name="a_compareAbsolute"/> also compares whether both
    /// start at the root.
    /// </summary>
    public bool Equals(SchemaPath a_other, bool a_compareAbsolute) =>
      a_other != null && (!a_compareAbsolute || a_other.IsAbsolute == IsAbsolute) && a_other.TreeName == TreeName && a_other.m_names.SequenceEqual(m_names);
  }
}
