// Stands in for VTS2.Base.Data.SchemaPath, a path to a record or field in a VTS2 schema ("\Orders\Total", "..\Total").
using System;
using System.Collections.Generic;
using System.Linq;

namespace VTS2.Base.Data {
  /// <summary>
  /// A path in a schema. An absolute path starts at the schema root ("\a\b"); a relative one at
  /// the record it is resolved from, and ".." steps up to the parent record.
  /// </summary>
  [Serializable]
  public partial class SchemaPath : IEquatable<SchemaPath> {
    /// <summary>
    /// The separator between names.
    /// </summary>
    public const char Separator = '\\';

    /// <summary>
    /// The name that steps up to the parent record.
    /// </summary>
    public const string ParentName = "..";

    private readonly string[] m_names;

    /// <summary>
    /// The schema root.
    /// </summary>
    public static SchemaPath Root => new SchemaPath(new string[0], null, true, true);

    /// <summary>
    /// Reads a path; a leading separator makes it absolute.
    /// </summary>
    public SchemaPath(string a_path) : this(a_path, false) {
    }

    /// <summary>
    /// Reads a path; <paramref name="a_preferRecord"/> tells that it leads to a record.
    /// </summary>
    public SchemaPath(string a_path, bool a_preferRecord) {
      var path = (a_path ?? string.Empty).Trim().Replace('/', Separator);
      IsAbsolute = path.StartsWith(Separator.ToString(), StringComparison.Ordinal);
      m_names = path.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries).Where(i => i != ".").ToArray();
      PreferRecord = a_preferRecord;
    }

    /// <summary>
    /// A path from its names.
    /// </summary>
    public SchemaPath(IEnumerable<string> a_names) : this(a_names.ToArray(), null, true, false) {
    }

    /// <summary>
    /// A path from its names; <paramref name="a_treeName"/> names the data tree it belongs to
    /// (null for the default one).
    /// </summary>
    public SchemaPath(string[] a_names, string a_treeName, bool a_isAbsolute, bool a_preferRecord) {
      m_names = (a_names ?? new string[0]).ToArray();
      TreeName = a_treeName;
      IsAbsolute = a_isAbsolute;
      PreferRecord = a_preferRecord;
    }

    /// <summary>
    /// Gets the names along the path.
    /// </summary>
    public IReadOnlyList<string> NamesPath => m_names;

    /// <summary>
    /// Gets the name of the data tree, null for the default one.
    /// </summary>
    public string TreeName { get; }

    /// <summary>
    /// Gets whether the path starts at the schema root.
    /// </summary>
    public bool IsAbsolute { get; }

    /// <summary>
    /// Gets whether the path is meant to lead to a record.
    /// </summary>
    public bool PreferRecord { get; }

    /// <summary>
    /// Gets whether this is the schema root itself.
    /// </summary>
    public bool IsRoot => IsAbsolute && m_names.Length == 0;

    /// <summary>
    /// Gets the last name, null for the root.
    /// </summary>
    public string LastName => m_names.Length == 0 ? null : m_names[m_names.Length - 1];

    /// <summary>
    /// Gets the last name, null for the root.
    /// </summary>
    public string LastElement => LastName;

    /// <summary>
    /// Appends a name (or a relative path written as text).
    /// </summary>
    public SchemaPath Combine(string a_name) {
      return Combine(a_name, false);
    }

    /// <summary>
    /// Appends a name (or a relative path written as text).
    /// </summary>
    public SchemaPath Combine(string a_name, bool a_preferRecord) {
      return Combine(new SchemaPath(a_name ?? string.Empty, a_preferRecord));
    }

    /// <summary>
    /// Appends a path; an absolute <paramref name="a_path"/> replaces this one.
    /// </summary>
    public SchemaPath Combine(SchemaPath a_path) {
      if (a_path == null) {
        return this;
      }
      if (a_path.IsAbsolute) {
        return a_path;
      }
      var names = new List<string>(m_names);
      foreach (var name in a_path.m_names) {
        if (name == ParentName && names.Count > 0 && names[names.Count - 1] != ParentName) {
          names.RemoveAt(names.Count - 1);
        } else {
          names.Add(name);
        }
      }
      return new SchemaPath(names.ToArray(), TreeName, IsAbsolute, a_path.PreferRecord);
    }

    /// <summary>
    /// The relative path that leads from <paramref name="a_from"/> to this path.
    /// </summary>
    public SchemaPath PathFrom(SchemaPath a_from) {
      var common = 0;
      while (common < m_names.Length && common < a_from.m_names.Length && m_names[common] == a_from.m_names[common]) {
        common++;
      }
      var names = Enumerable.Repeat(ParentName, a_from.m_names.Length - common).Concat(m_names.Skip(common)).ToArray();
      return new SchemaPath(names, TreeName, false, PreferRecord);
    }

    /// <summary>
    /// Whether this path is <paramref name="a_prefix"/> or lies under it.
    /// </summary>
    public bool StartsWith(SchemaPath a_prefix) {
      return a_prefix.m_names.Length <= m_names.Length
        && a_prefix.m_names.Select((n, i) => n == m_names[i]).All(i => i);
    }

    /// <summary>
    /// The path with its last name replaced.
    /// </summary>
    public SchemaPath ReplaceLast(string a_name) {
      var names = m_names.ToArray();
      names[names.Length - 1] = a_name;
      return new SchemaPath(names, TreeName, IsAbsolute, PreferRecord);
    }

    /// <summary>
    /// The path without its last <paramref name="a_count"/> names.
    /// </summary>
    public SchemaPath TrimEnd(int a_count) {
      return new SchemaPath(m_names.Take(Math.Max(0, m_names.Length - a_count)).ToArray(), TreeName, IsAbsolute, true);
    }

    /// <summary>
    /// The same names, taken from the schema root.
    /// </summary>
    public SchemaPath MakeAbsolute() {
      return new SchemaPath(m_names, TreeName, true, PreferRecord);
    }

    /// <summary>
    /// Written with backslashes, absolute paths with a leading one ("\" for the root).
    /// </summary>
    public override string ToString() {
      return (IsAbsolute ? Separator.ToString() : string.Empty) + string.Join(Separator.ToString(), m_names);
    }

    /// <summary>
    /// Written as by <see cref="ToString()"/>; <paramref name="a_absolute"/> writes the leading
    /// separator even for a relative path.
    /// </summary>
    public string ToString(bool a_absolute) {
      return (IsAbsolute || a_absolute ? Separator.ToString() : string.Empty) + string.Join(Separator.ToString(), m_names);
    }

    public bool Equals(SchemaPath a_other) {
      return a_other != null && a_other.IsAbsolute == IsAbsolute && a_other.TreeName == TreeName && a_other.m_names.SequenceEqual(m_names);
    }

    public override bool Equals(object a_obj) => Equals(a_obj as SchemaPath);

    public override int GetHashCode() => ToString().GetHashCode();

    public static bool operator ==(SchemaPath a_left, SchemaPath a_right) => ReferenceEquals(a_left, null) ? ReferenceEquals(a_right, null) : a_left.Equals(a_right);

    public static bool operator !=(SchemaPath a_left, SchemaPath a_right) => !(a_left == a_right);
  }
}
