// Stands in for VTS2.Base.Data.DataRecord as the platform's data element (archITekt.Core.Data): fields read and written
// by path, child records added, removed and read lazily through a loader the host sets on the root.
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.Data;
using VTS2.Base.Data.Query;
using VTS2.Base.Data.SchemaRT;

namespace VTS2.Base.Data {
  public partial class DataRecord : IDataComplex {
    private readonly HashSet<int> m_lazyLoaded = new HashSet<int>();
    private readonly List<DataRecord> m_removed = new List<DataRecord>();

    /// <summary>
    /// Gets the child records taken out with <see cref="Remove"/> (for the host to delete what it stored of them).
    /// </summary>
    public IList<DataRecord> RemovedChildren => m_removed;

    /// <summary>
    /// Gets or sets whether records show their values in the debugger.
    /// </summary>
    public static bool DebuggerHelpers { get; set; }

    /// <summary>
    /// Gets or sets what reads the records of a child record that were not read yet (null: there are none to read);
    /// records under this one use their nearest ancestor's loader.
    /// </summary>
    public Func<DataRecord, RecordSpec, IEnumerable<DataRecord>> LazyLoader { get; set; }

    /// <summary>
    /// Gets whether a field value was set since the record was made or <see cref="AcceptChanges"/> ran.
    /// </summary>
    public bool IsSomeFieldModified { get; private set; }

    /// <summary>
    /// Takes the present field values as unchanged.
    /// </summary>
    public void AcceptChanges() => IsSomeFieldModified = false;

    /// <summary>
    /// Gets the record the record's schema stands for.
    /// </summary>
    public RecordSpec TargetRecord => (RecordSpec as RecordSpec)?.TargetRecord;

    public int Id {
      get {
        var idField = Spec?.Fields["Id"];
        var value = idField == null ? null : this[idField.Idx];
        return value is IConvertible && !(value is Guid) ? Convert.ToInt32(value) : 0;
      }
    }

    public object EntityObject => RecordSpec?.Name;

    IRecordSpec IDataElement.RecordSpec => RecordSpec;

    /// <summary>
    /// The dictionary element a record of a dictionary stands for: its Guid "Id"; <see cref="Guid.Empty"/> otherwise.
    /// </summary>
    public Guid GetDictionaryId() => Spec?.Fields["Id"] is FieldSpec field && this[field.Idx] is Guid id ? id : Guid.Empty;

    public object Get(string a_path) => ResolveField(Resolver(a_path), null);

    public void Set(string a_path, object a_value) => ResolveSetField(Resolver(a_path), null, a_value);

    /// <summary>
    /// Gets or sets the value of <paramref name="a_field"/>.
    /// </summary>
    public object this[FieldSpecF a_field] {
      get { return this[a_field.Idx]; }
      set { this[a_field.Idx] = value; }
    }

    /// <summary>
    /// Sets the value of <paramref name="a_field"/>, converted (text parsed) to the field's type.
    /// </summary>
    public void SetParsing(FieldSpecF a_field, object a_value) => this[a_field] = a_field.Type.Convert(a_value);

    /// <summary>
    /// Adds <paramref name="a_child"/> (shaped by a child record of this record's schema) after the records of its child.
    /// </summary>
    public DataRecord AppendChild(DataRecord a_child) {
      var idx = a_child.RecordSpec.Idx;
      LoadLazyChildren(idx);
      if (idx >= m_children.Length) {
        Array.Resize(ref m_children, idx + 1);
      }
      a_child.Parent = this;
      var chain = m_children[idx];
      if (chain == null) {
        m_children[idx] = a_child.m_siblings;
      } else {
        a_child.DisconnectSiblings();
        chain.Add(a_child);
        a_child.m_siblings = chain;
      }
      return a_child;
    }

    /// <summary>
    /// A deep copy of this record alone (without its siblings and parent).
    /// </summary>
    public DataRecord CloneSingleSibling() => Clone();

    /// <summary>
    /// Takes the record out of its parent.
    /// </summary>
    public void Remove() {
      Parent?.m_removed.Add(this);
      m_siblings.Remove(this);
      m_siblings = new List<DataRecord> { this };
      Parent = null;
    }

    /// <summary>
    /// Forgets the records read lazily for <paramref name="a_record"/> (or a record cloned from the same one) here and
    /// below, so they are read again.
    /// </summary>
    public void ResetChildForLazyReRead(IRecordSpec a_record) {
      var spec = a_record as RecordSpec;
      foreach (var idx in m_lazyLoaded.ToList()) {
        var child = Spec?.ChildRecords.FirstOrDefault(c => c.Idx == idx);
        if (spec == null || child == null || child.HasCommonProto(spec)) {
          m_children[idx] = null;
          m_lazyLoaded.Remove(idx);
        }
      }
      foreach (var record in LoadedChildren()) {
        record.ResetChildForLazyReRead(a_record);
      }
    }

    /// <summary>
    /// Forgets every record read lazily here and below, so they are read again.
    /// </summary>
    public void ReReadLazySubtree() {
      foreach (var record in LoadedChildren()) {
        record.ReReadLazySubtree();
      }
      foreach (var idx in m_lazyLoaded) {
        m_children[idx] = null;
      }
      m_lazyLoaded.Clear();
    }

    public DataRecord ResolveRecord(PathResolver a_resolver) => a_resolver.ResolveRecord(this, null);

    public List<DataRecord> ResolveRecords(PathResolver a_resolver) => a_resolver.ResolveRecords(this).ToList();

    public object ResolveField(PathResolver a_resolver, QueryRecord a_query) => ResolveField(a_resolver);

    /// <summary>
    /// Sets the field <paramref name="a_resolver"/> leads to in the first record on the way; nothing when there is none.
    /// </summary>
    public void ResolveSetField(PathResolver a_resolver, QueryRecord a_query, object a_value) {
      var record = a_resolver.ResolveRecords(this).FirstOrDefault();
      if (record != null) {
        record[a_resolver.TargetField.Idx] = a_value;
      }
    }

    private RecordSpec Spec => RecordSpec as RecordSpec;

    private PathResolver Resolver(string a_path) => new PathResolver(Spec, new SchemaPath(a_path.Replace('.', SchemaPath.Separator)));

    private IEnumerable<DataRecord> LoadedChildren() => m_children.Where(c => c != null).SelectMany(c => c).ToList();

    private Func<DataRecord, RecordSpec, IEnumerable<DataRecord>> Loader => LazyLoader ?? Parent?.Loader;

    private void LoadLazyChildren(int a_idx) {
      if (a_idx < m_children.Length && m_children[a_idx] != null) {
        return;
      }
      var spec = Spec?.ChildRecords.FirstOrDefault(c => c.Idx == a_idx);
      var records = spec == null ? null : Loader?.Invoke(this, spec)?.ToList();
      if (records == null) {
        return;
      }
      if (a_idx >= m_children.Length) {
        Array.Resize(ref m_children, a_idx + 1);
      }
      m_children[a_idx] = new List<DataRecord>();
      foreach (var record in records) {
        record.Parent = this;
        record.AcceptChanges();
        m_children[a_idx].Add(record);
        record.m_siblings = m_children[a_idx];
      }
      m_lazyLoaded.Add(a_idx);
    }
  }

  /// <summary>
  /// What the platform reads of record lists.
  /// </summary>
  public static class DataRecordListExtensions {
    public static bool IsEmpty(this IReadOnlyCollection<DataRecord> a_records) => a_records.Count == 0;
  }

  public partial class PathResolver {
    private readonly BaseSchemaObject m_origin;
    private readonly SchemaPath m_path;

    /// <summary>
    /// Gets the record the path starts at.
    /// </summary>
    public RecordSpec OriginRec => m_absolute ? (m_origin.Schema?.RootRecord ?? m_origin.TreeRoot) : m_origin as RecordSpec ?? m_origin.ParentRecord;

    /// <summary>
    /// Gets the field or record the path leads to.
    /// </summary>
    public BaseSchemaObject Target => (BaseSchemaObject)m_field ?? TargetRec;

    /// <summary>
    /// Gets the field the path leads to; null when it leads to a record.
    /// </summary>
    public FieldSpec TargetField => m_field;

    /// <summary>
    /// Gets the record the path leads to (for a field, the record holding it).
    /// </summary>
    public RecordSpec TargetRec => m_field?.ParentRecord ?? (m_steps.Count == 0 || m_steps.Last().Up ? OriginRec.TryResolveElement(m_path.TrimEnd(m_field == null ? 0 : 1)) as RecordSpec : m_steps.Last().Spec);

    /// <summary>
    /// Gets the record holding the target.
    /// </summary>
    public RecordSpec ParentRecord => Target?.ParentRecord;

    /// <summary>
    /// Gets how many repeating records the path passes.
    /// </summary>
    public int CountMultiple => m_steps.Count(s => !s.Up && s.Spec.Multiple);

    /// <summary>
    /// Gets whether the path passes a repeating record (and so may lead to several).
    /// </summary>
    public bool IsMultiple => CountMultiple > 0;

    /// <summary>
    /// A resolver for the path without its last <paramref name="a_count"/> names.
    /// </summary>
    public PathResolver TrimEnd(int a_count) => new PathResolver(m_origin, m_path.TrimEnd(a_count));

    /// <summary>
    /// The first record at the path from <paramref name="a_record"/>, or null.
    /// </summary>
    public DataRecord ResolveRecord(DataRecord a_record) => ResolveRecord(a_record, null);
  }
}
