// Stands in for VTS2.Base.Data.DataRecord, one in-memory record of VTS2 data: field values by field index and child records by record index.
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data.Query;
using VTS2.Base.Data.SchemaRT;

namespace VTS2.Base.Data {
  /// <summary>
  /// One record of data shaped by a <see cref="RecordSpec"/>. Field values are kept by the
  /// field's index, child records by the child record's index; the records of a repeating child
  /// are siblings of one another.
  /// </summary>
  public partial class DataRecord {
    private object[] m_values = new object[0];
    private List<DataRecord>[] m_children = new List<DataRecord>[0];
    private List<DataRecord> m_siblings;

    /// <summary>
    /// An empty record shaped by <paramref name="a_spec"/>.
    /// </summary>
    public DataRecord(RecordSpecF a_spec) {
      RecordSpec = a_spec;
      m_siblings = new List<DataRecord> { this };
    }

    /// <summary>
    /// Gets the schema of the record.
    /// </summary>
    public RecordSpecF RecordSpec { get; private set; }

    /// <summary>
    /// Gets or sets the parent record; null for a root.
    /// </summary>
    public DataRecord Parent { get; set; }

    /// <summary>
    /// Gets the top record of the tree this record is in.
    /// </summary>
    public DataRecord Root {
      get {
        var record = this;
        while (record.Parent != null) {
          record = record.Parent;
        }
        return record;
      }
    }

    /// <summary>
    /// The value of the field <paramref name="a_resolver"/> leads to from this record; null when
    /// the path passes a missing record.
    /// </summary>
    public object ResolveField(PathResolver a_resolver) {
      return a_resolver.ResolveValues(this).FirstOrDefault();
    }

    /// <summary>
    /// Gets or sets the value of the field at <paramref name="a_idx"/>; an unset field is null.
    /// </summary>
    public object this[int a_idx] {
      get { return a_idx < m_values.Length ? m_values[a_idx] : null; }
      set {
        if (a_idx >= m_values.Length) {
          Array.Resize(ref m_values, a_idx + 1);
        }
        m_values[a_idx] = value;
        IsSomeFieldModified = true;
      }
    }

    /// <summary>
    /// Gets or sets the value of the field named <paramref name="a_name"/>.
    /// </summary>
    public object this[string a_name] {
      get { return this[FieldIndex(a_name)]; }
      set { this[FieldIndex(a_name)] = value; }
    }

    /// <summary>
    /// Gets the records of the same repeating child, this one included, in order.
    /// </summary>
    public IReadOnlyList<DataRecord> Siblings => m_siblings;

    /// <summary>
    /// Gets how many records <see cref="Siblings"/> holds.
    /// </summary>
    public int CountSiblings => m_siblings.Count;

    /// <summary>
    /// The first record of the child at <paramref name="a_idx"/>; null when there is none.
    /// </summary>
    public DataRecord FirstChildAt(int a_idx) {
      LoadLazyChildren(a_idx);
      var chain = a_idx < m_children.Length ? m_children[a_idx] : null;
      return chain == null || chain.Count == 0 ? null : chain[0];
    }

    /// <summary>
    /// All records of the child at <paramref name="a_idx"/>.
    /// </summary>
    public IReadOnlyList<DataRecord> ChildrenAt(int a_idx) {
      var first = FirstChildAt(a_idx);
      return first == null ? (IReadOnlyList<DataRecord>)new DataRecord[0] : first.Siblings;
    }

    /// <summary>
    /// The records of the child record named <paramref name="a_name"/>.
    /// </summary>
    public IReadOnlyList<DataRecord> Children(string a_name) {
      var spec = ChildSpec(a_name);
      return spec == null ? new DataRecord[0] : ChildrenAt(spec.Idx);
    }

    /// <summary>
    /// Adds a new record of the child at <paramref name="a_idx"/>, after the ones already there.
    /// </summary>
    public DataRecord AddChild(int a_idx, RecordSpecF a_spec) {
      var child = new DataRecord(a_spec) { Parent = this };
      if (a_idx >= m_children.Length) {
        Array.Resize(ref m_children, a_idx + 1);
      }
      var chain = m_children[a_idx];
      if (chain == null) {
        m_children[a_idx] = child.m_siblings;
      } else {
        chain.Add(child);
        child.m_siblings = chain;
      }
      return child;
    }

    /// <summary>
    /// Adds a new record of the child record named <paramref name="a_name"/>.
    /// </summary>
    public DataRecord AddChild(string a_name) {
      var spec = ChildSpec(a_name) ?? throw new SchemaException("Record '" + a_name + "' is not a child of '" + RecordSpec.Name + "'.");
      return AddChild(spec.Idx, spec);
    }

    /// <summary>
    /// Takes the record out of its sibling chain, leaving it alone in a chain of its own; returns
    /// the chain it was in, for <see cref="ConnectSiblings"/>.
    /// </summary>
    public List<DataRecord> DisconnectSiblings() {
      var chain = m_siblings;
      m_siblings = new List<DataRecord> { this };
      return chain;
    }

    /// <summary>
    /// Joins the records of <paramref name="a_siblings"/> into one chain again.
    /// </summary>
    public static void ConnectSiblings(List<DataRecord> a_siblings) {
      foreach (var record in a_siblings) {
        record.m_siblings = a_siblings;
      }
    }

    /// <summary>
    /// Changes the schema of the record and of its children (matched by name); values and child
    /// records keep their indexes.
    /// </summary>
    public void ForceSetSchema(RecordSpecF a_spec) {
      RecordSpec = a_spec;
      var spec = a_spec as RecordSpec;
      if (spec == null) {
        return;
      }
      foreach (var chain in m_children.Where(i => i != null)) {
        foreach (var child in chain) {
          var childSpec = spec.ChildRecords[child.RecordSpec.Name];
          if (childSpec != null) {
            child.ForceSetSchema(childSpec);
          }
        }
      }
    }

    /// <summary>
    /// A deep copy of the record (without parent and siblings).
    /// </summary>
    public DataRecord Clone() {
      var clone = new DataRecord(RecordSpec) { m_values = (object[])m_values.Clone() };
      clone.m_children = new List<DataRecord>[m_children.Length];
      for (var i = 0; i < m_children.Length; i++) {
        if (m_children[i] == null) {
          continue;
        }
        var chain = m_children[i].Select(c => { var cc = c.Clone(); cc.Parent = clone; return cc; }).ToList();
        ConnectSiblings(chain);
        clone.m_children[i] = chain;
      }
      return clone;
    }

    private int FieldIndex(string a_name) {
      var field = (RecordSpec as RecordSpec)?.Fields[a_name] ?? throw new SchemaException("Field '" + a_name + "' is not in record '" + RecordSpec.Name + "'.");
      return field.Idx;
    }

    private RecordSpec ChildSpec(string a_name) => (RecordSpec as RecordSpec)?.ChildRecords[a_name];

    public override string ToString() {
      var spec = RecordSpec as RecordSpec;
      if (spec == null) {
        return RecordSpec?.Name;
      }
      return spec.Name + "(" + string.Join(", ", spec.Fields.Select(f => f.Name + "=" + this[f.Idx])) + ")";
    }
  }

  /// <summary>
  /// Finds the data records at a schema path, starting from a record shaped by the path's start.
  /// </summary>
  public partial class PathResolver {
    private readonly List<Step> m_steps = new List<Step>();
    private readonly bool m_absolute;
    private readonly FieldSpec m_field;

    /// <summary>
    /// A resolver for <paramref name="a_path"/> starting at <paramref name="a_start"/>.
    /// </summary>
    public PathResolver(BaseSchemaObject a_start, SchemaPath a_path) {
      m_origin = a_start;
      m_path = a_path;
      m_absolute = a_path.IsAbsolute;
      BaseSchemaObject current = a_path.IsAbsolute ? (a_start.Schema?.RootRecord ?? a_start.TreeRoot) : a_start;
      foreach (var name in a_path.NamesPath) {
        if (name == SchemaPath.ParentName) {
          current = current.ParentRecord ?? throw new SchemaException("Path '" + a_path + "' leaves the schema.");
          m_steps.Add(new Step { Up = true });
          continue;
        }
        var record = (current as RecordSpec)?.ChildRecords[name];
        if (record == null && m_field == null && (current as RecordSpec)?.Fields[name] is FieldSpec field) {
          m_field = field;
          current = field;
          continue;
        }
        if (record == null || m_field != null) {
          throw new SchemaException("Record '" + name + "' of path '" + a_path + "' was not found.");
        }
        m_steps.Add(new Step { Spec = record });
        current = record;
      }
    }

    /// <summary>
    /// A resolver for <paramref name="a_path"/> starting at <paramref name="a_start"/>.
    /// </summary>
    public PathResolver(IRootedBso a_start, SchemaPath a_path) : this((BaseSchemaObject)a_start, a_path) {
    }

    /// <summary>
    /// The first record at the path, or null; <paramref name="a_query"/> is not used here.
    /// </summary>
    public DataRecord ResolveRecord(DataRecord a_record, QueryRecord a_query) {
      return ResolveRecords(a_record).FirstOrDefault();
    }

    /// <summary>
    /// The values of the field the path ends at, one per record on the way.
    /// </summary>
    public IEnumerable<object> ResolveValues(DataRecord a_record) {
      if (m_field == null) {
        throw new InvalidOperationException("The path does not lead to a field.");
      }
      return ResolveRecords(a_record).Select(i => i[m_field.Idx]);
    }

    /// <summary>
    /// A resolver for <paramref name="a_path"/> in <paramref name="a_schema"/>.
    /// </summary>
    public PathResolver(SchemaSpec a_schema, SchemaPath a_path) : this(a_schema.RootRecordSafe(), a_path) {
    }

    /// <summary>
    /// The records at the path; a missing record that does not repeat is created on the way.
    /// </summary>
    public IEnumerable<DataRecord> ResolveRecords(DataRecord a_record) {
      var start = a_record;
      if (m_absolute) {
        while (start.Parent != null) {
          start = start.Parent;
        }
      }
      IEnumerable<DataRecord> current = new[] { start };
      foreach (var step in m_steps) {
        var s = step;
        current = s.Up
          ? current.Select(i => i.Parent).Where(i => i != null).Distinct()
          : current.SelectMany(i => Children(i, s.Spec));
      }
      return current.ToList();
    }

    private static IEnumerable<DataRecord> Children(DataRecord a_parent, RecordSpec a_spec) {
      var first = a_parent.FirstChildAt(a_spec.Idx);
      if (first == null) {
        return a_spec.Multiple ? Enumerable.Empty<DataRecord>() : new[] { a_parent.AddChild(a_spec.Idx, a_spec) };
      }
      return first.Siblings;
    }

    private class Step {
      public bool Up;
      public RecordSpec Spec;
    }
  }
}
