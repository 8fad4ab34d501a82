// Stands in for the VTS2 schema model (VTS2.Base.Data): schemas, records, fields and their collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;

namespace VTS2.Base.Data {
  /// <summary>
  /// A record or field of a schema: its name, place in the tree and annotations.
  /// </summary>
  [Serializable]
  public abstract partial class BaseSchemaObject : BaseSchemaObjectF, IRootedBso {
    private readonly List<AnnotationBase> m_annotations = new List<AnnotationBase>();
    private SchemaSpec m_schema;

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets whether a value is always present.
    /// </summary>
    public bool Mandatory { get; set; }

    /// <summary>
    /// Gets the index within the parent record (where data records keep its value); fields and
    /// records are counted apart.
    /// </summary>
    public int Idx { get; internal set; }

    /// <summary>
    /// Gets the record this object belongs to; null for a root.
    /// </summary>
    public RecordSpec ParentRecord { get; internal set; }

    /// <summary>
    /// Gets the schema this object belongs to.
    /// </summary>
    public SchemaSpec Schema {
      get { return ParentRecord != null ? ParentRecord.Schema : m_schema; }
      internal set { m_schema = value; }
    }

    /// <summary>
    /// Gets or sets whether the object is a technical one the engine adds for itself.
    /// </summary>
    public bool IsTechnical { get; set; }

    /// <summary>
    /// Gets or sets whether the object is an internal technical one, never shown to users.
    /// </summary>
    public bool IsInternalTechnical { get; set; }

    /// <summary>
    /// Gets or sets whether the object carries processing errors.
    /// </summary>
    public bool IsErrorBso { get; set; }

    /// <summary>
    /// Gets whether the object was marked as runtime (resolved, ready to run).
    /// </summary>
    public bool IsRuntime { get; internal set; }

    /// <summary>
    /// Gets the annotations.
    /// </summary>
    public IReadOnlyList<AnnotationBase> Annotations => m_annotations;

    /// <summary>
    /// Adds an annotation.
    /// </summary>
    public void AnnotationsAdd(AnnotationBase a_annotation) {
      m_annotations.Add(a_annotation);
    }

    /// <summary>
    /// Adds annotations.
    /// </summary>
    public void AnnotationsAddRange(IEnumerable<AnnotationBase> a_annotations) {
      m_annotations.AddRange(a_annotations);
    }

    /// <summary>
    /// Removes every annotation of type <typeparamref name="T"/>.
    /// </summary>
    public void AnnotationsRemove<T>() where T : AnnotationBase {
      m_annotations.RemoveAll(i => i is T);
    }

    internal void ReplaceAnnotation(AnnotationBase a_annotation) {
      m_annotations.RemoveAll(i => i.GetType() == a_annotation.GetType());
      m_annotations.Add(a_annotation);
    }

    /// <summary>
    /// The first annotation of type <typeparamref name="T"/>, or null.
    /// </summary>
    public T GetAnnotation<T>() where T : AnnotationBase => m_annotations.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Whether an annotation of type <typeparamref name="T"/> is present.
    /// </summary>
    public bool HasAnnotation<T>() where T : AnnotationBase => m_annotations.OfType<T>().Any();

    /// <summary>
    /// The first annotation of type <typeparamref name="T"/> with this object, or null.
    /// </summary>
    public AnnotationRef<T> GetAAnnotation<T>() where T : AnnotationBase {
      var annotation = GetAnnotation<T>();
      return annotation == null ? null : new AnnotationRef<T>(annotation, this);
    }

    /// <summary>
    /// Gets the objects from the root down to this one.
    /// </summary>
    public IReadOnlyList<BaseSchemaObject> Path {
      get {
        var result = new List<BaseSchemaObject>();
        for (BaseSchemaObject current = this; current != null; current = current.ParentRecord) {
          result.Insert(0, current);
        }
        return result;
      }
    }

    /// <summary>
    /// Gets the names from the root down to this object (the root's name first).
    /// </summary>
    public IEnumerable<string> NamesPath => Path.Select(i => i.Name);

    /// <summary>
    /// The absolute path of this object.
    /// </summary>
    public SchemaPath PathFromRoot() {
      return new SchemaPath(Path.Skip(1).Select(i => i.Name).ToArray(), null, true, this is RecordSpec);
    }

    /// <summary>
    /// The relative path from <paramref name="a_from"/> to this object.
    /// </summary>
    public SchemaPath PathFrom(BaseSchemaObject a_from) {
      return PathFromRoot().PathFrom(a_from.PathFromRoot());
    }

    /// <summary>
    /// The root record of the tree this object is in.
    /// </summary>
    public RecordSpec TreeRoot {
      get {
        BaseSchemaObject current = this;
        while (current.ParentRecord != null) {
          current = current.ParentRecord;
        }
        return current as RecordSpec;
      }
    }

    /// <summary>
    /// Finds the element at <paramref name="a_path"/> (absolute paths start at the schema root);
    /// null when there is none.
    /// </summary>
    public BaseSchemaObject TryResolveElement(SchemaPath a_path) {
      if (a_path == null) {
        return null;
      }
      BaseSchemaObject current = a_path.IsAbsolute ? (Schema?.RootRecord ?? TreeRoot) : this;
      foreach (var name in a_path.NamesPath) {
        if (current == null) {
          return null;
        }
        if (name == SchemaPath.ParentName) {
          current = current.ParentRecord;
          continue;
        }
        var record = current as RecordSpec;
        if (record == null) {
          return null;
        }
        current = (BaseSchemaObject)record.ChildRecords[name] ?? record.Fields[name];
      }
      return current;
    }

    /// <summary>
    /// Finds the element at <paramref name="a_path"/>; throws when there is none.
    /// </summary>
    public BaseSchemaObject ResolveElement(SchemaPath a_path) {
      return TryResolveElement(a_path) ?? throw new SchemaException("Schema element '" + a_path + "' was not found.");
    }

    /// <summary>
    /// Finds the record at <paramref name="a_path"/>; null when there is none.
    /// </summary>
    public RecordSpec ResolveRecord(SchemaPath a_path) {
      return TryResolveElement(a_path) as RecordSpec;
    }

    /// <summary>
    /// The objects directly under this one (none for a field).
    /// </summary>
    public virtual IEnumerable<BaseSchemaObject> Children() {
      return Enumerable.Empty<BaseSchemaObject>();
    }

    /// <summary>
    /// Finds the element at <paramref name="a_path"/>; with <paramref name="a_throwIfMissing"/>
    /// false a missing element gives null. <paramref name="a_preferRecord"/> picks the record when
    /// a field and a record share the last name; <paramref name="a_context"/> is not used here.
    /// </summary>
    public BaseSchemaObject ResolveElement(SchemaPath a_path, bool a_throwIfMissing, bool a_preferRecord, object a_context) {
      var element = TryResolveElement(a_path);
      if (element == null && a_throwIfMissing) {
        throw new SchemaException("Schema element '" + a_path + "' was not found.");
      }
      return element;
    }

    /// <summary>
    /// Visits this object and every object under it, depth first.
    /// </summary>
    public virtual void DFS(Action<BaseSchemaObject> a_visitor) {
      a_visitor(this);
    }

    internal void CopyCommonTo(BaseSchemaObject a_target) {
      a_target.Name = Name;
      a_target.Mandatory = Mandatory;
      a_target.IsTechnical = IsTechnical;
      a_target.IsInternalTechnical = IsInternalTechnical;
      a_target.IsErrorBso = IsErrorBso;
      a_target.IsRuntime = IsRuntime;
      a_target.m_annotations.AddRange(m_annotations.Select(i => i.CloneAnnotation()));
    }

    public override string ToString() => PathFromRoot().ToString();
  }

  /// <summary>
  /// A field: a named value of one type.
  /// </summary>
  [Serializable]
  public partial class FieldSpec : BaseSchemaObject, FieldSpecF {
    /// <summary>
    /// A text field without a name.
    /// </summary>
    public FieldSpec() {
    }

    /// <summary>
    /// A text field named <paramref name="a_name"/> meant for <paramref name="a_schema"/>.
    /// </summary>
    public FieldSpec(SchemaSpec a_schema, string a_name) {
      Name = a_name;
      Schema = a_schema;
    }

    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    public Vts2Type Type { get; set; } = new Vts2String();

    /// <summary>
    /// Gets the field name.
    /// </summary>
    public string FieldName => Name;

    /// <summary>
    /// A detached copy of the field for <paramref name="a_schema"/>.
    /// </summary>
    public FieldSpec Clone(SchemaSpec a_schema) {
      var clone = new FieldSpec { Type = Type };
      CopyCommonTo(clone);
      return clone;
    }
  }

  /// <summary>
  /// A record: named fields and child records; a multiple record repeats.
  /// </summary>
  [Serializable]
  public partial class RecordSpec : BaseSchemaObject, RecordSpecF {
    /// <summary>
    /// An empty record.
    /// </summary>
    public RecordSpec() {
      Fields = new SchemaObjCollection<FieldSpec, FieldSpecF>(this);
      ChildRecords = new SchemaObjCollection<RecordSpec, RecordSpecF>(this);
      FData = new RecordFData(this);
    }

    /// <summary>
    /// An empty record; <paramref name="a_multiple"/> tells whether it repeats.
    /// </summary>
    public RecordSpec(bool a_multiple) : this() {
      Multiple = a_multiple;
    }

    /// <summary>
    /// An empty record named <paramref name="a_name"/> meant for <paramref name="a_schema"/>.
    /// </summary>
    public RecordSpec(SchemaSpec a_schema, string a_name) : this() {
      Name = a_name;
      Schema = a_schema;
    }

    /// <summary>
    /// Gets or sets whether the record repeats.
    /// </summary>
    public bool Multiple { get; set; }

    /// <summary>
    /// Gets the fields.
    /// </summary>
    public SchemaObjCollection<FieldSpec, FieldSpecF> Fields { get; }

    /// <summary>
    /// Gets the child records.
    /// </summary>
    public SchemaObjCollection<RecordSpec, RecordSpecF> ChildRecords { get; }

    /// <summary>
    /// Gets the runtime data of the record.
    /// </summary>
    public RecordFData FData { get; }

    /// <summary>
    /// Gets whether the record was frozen (no more changes expected).
    /// </summary>
    public bool IsFrozen { get; private set; }

    /// <summary>
    /// The fields and then the child records.
    /// </summary>
    public override IEnumerable<BaseSchemaObject> Children() {
      return Fields.Cast<BaseSchemaObject>().Concat(ChildRecords);
    }

    /// <summary>
    /// This record and every record under it.
    /// </summary>
    public IEnumerable<RecordSpec> Records() {
      yield return this;
      foreach (var record in ChildRecords.SelectMany(i => i.Records())) {
        yield return record;
      }
    }

    /// <summary>
    /// Removes a field or child record.
    /// </summary>
    public void RemoveChild(BaseSchemaObject a_child) {
      if (a_child is FieldSpec field) {
        Fields.Remove(field);
      } else if (a_child is RecordSpec record) {
        ChildRecords.Remove(record);
      }
    }

    /// <summary>
    /// A deep copy of the record for <paramref name="a_schema"/> (fields and records keep their
    /// indexes); <paramref name="a_asPrototype"/> keeps a link to this record as the copy's
    /// prototype. The two other flags are taken for the engine's callers and change nothing here.
    /// </summary>
    public RecordSpec Clone(SchemaSpec a_schema, bool a_asPrototype, bool a_withFields, bool a_withRecords) {
      var clone = new RecordSpec { Multiple = Multiple };
      CopyCommonTo(clone);
      clone.Schema = a_schema;
      clone.Prototype = a_asPrototype ? this : null;
      foreach (var field in Fields) {
        clone.Fields.AddAt(field.Clone(a_schema), field.Idx);
      }
      foreach (var record in ChildRecords) {
        clone.ChildRecords.AddAt(record.Clone(a_schema, a_asPrototype, true, true), record.Idx);
      }
      return clone;
    }

    /// <summary>
    /// Gets the record this one was cloned from as a prototype.
    /// </summary>
    public RecordSpec Prototype { get; private set; }

    /// <summary>
    /// Forgets the prototype of this record and the records under it.
    /// </summary>
    public void DropPrototype() {
      foreach (var record in Records()) {
        record.Prototype = null;
      }
    }

    /// <summary>
    /// A new schema with a copy of this record as its root.
    /// </summary>
    public SchemaSpec WrapInNewSchema() {
      var schema = new SchemaSpec();
      schema.RootRecord = Clone(schema, false, true, true);
      return schema;
    }

    /// <summary>
    /// Marks the record and everything under it as runtime.
    /// </summary>
    public void SetRuntimeRecursive() {
      DFS(i => i.IsRuntime = true);
    }

    /// <summary>
    /// Freezes the record; returns it.
    /// </summary>
    public RecordSpec Freeze() {
      foreach (var record in Records()) {
        record.IsFrozen = true;
      }
      return this;
    }

    public override void DFS(Action<BaseSchemaObject> a_visitor) {
      a_visitor(this);
      foreach (var field in Fields.ToList()) {
        field.DFS(a_visitor);
      }
      foreach (var record in ChildRecords.ToList()) {
        record.DFS(a_visitor);
      }
    }
  }

  /// <summary>
  /// Runtime data of a record.
  /// </summary>
  [Serializable]
  public partial class RecordFData {
    private readonly RecordSpec m_record;

    internal RecordFData(RecordSpec a_record) {
      m_record = a_record;
    }

    /// <summary>
    /// Gets the highest field or record index used in the record or under it.
    /// </summary>
    public int MaxId { get; private set; }

    /// <summary>
    /// Computes <see cref="MaxId"/> for the record and the records under it.
    /// </summary>
    public void BackpropagateMaxIdRecursively() {
      var max = m_record.Children().Select(i => i.Idx).DefaultIfEmpty(-1).Max();
      foreach (var record in m_record.ChildRecords) {
        record.FData.BackpropagateMaxIdRecursively();
        max = Math.Max(max, record.FData.MaxId);
      }
      MaxId = max;
    }
  }

  /// <summary>
  /// The fields or child records of a record, by position and by name. Each element keeps the
  /// index it got when added (one past the highest in use), so removing an element leaves the
  /// others' indexes, and so the data records shaped by them, as they were.
  /// </summary>
  [Serializable]
  public class SchemaObjCollection<TBso, TBsoF> : IEnumerable<TBso>
    where TBso : BaseSchemaObject
    where TBsoF : BaseSchemaObjectF {
    private readonly List<TBso> m_items = new List<TBso>();
    private readonly RecordSpec m_owner;

    internal SchemaObjCollection(RecordSpec a_owner) {
      m_owner = a_owner;
    }

    /// <summary>
    /// Gets the number of elements.
    /// </summary>
    public int Count => m_items.Count;

    /// <summary>
    /// Gets the elements that are not technical.
    /// </summary>
    public IEnumerable<TBso> NonTechnical => m_items.Where(i => !i.IsTechnical);

    /// <summary>
    /// Gets the elements not marked as errors.
    /// </summary>
    public IEnumerable<TBso> NonErrorBso => m_items.Where(i => !i.IsErrorBso);

    /// <summary>
    /// Gets the element at <paramref name="a_index"/>.
    /// </summary>
    public TBso this[int a_index] => m_items[a_index];

    /// <summary>
    /// Gets the element named <paramref name="a_name"/>, or null.
    /// </summary>
    public TBso this[string a_name] => m_items.FirstOrDefault(i => i.Name == a_name);

    /// <summary>
    /// Adds an element (taking it from its old record); returns it.
    /// </summary>
    public TBso Add(TBso a_item) {
      return AddAt(a_item, m_items.Count == 0 ? 0 : m_items.Max(i => i.Idx) + 1);
    }

    /// <summary>
    /// Adds an element keeping the index <paramref name="a_idx"/> (a copy keeps its original's).
    /// </summary>
    internal TBso AddAt(TBso a_item, int a_idx) {
      a_item.ParentRecord?.RemoveChild(a_item);
      a_item.ParentRecord = m_owner;
      a_item.Idx = a_idx;
      m_items.Add(a_item);
      return a_item;
    }

    /// <summary>
    /// Adds elements.
    /// </summary>
    public void AddRange(IEnumerable<TBso> a_items) {
      foreach (var item in a_items.ToList()) {
        Add(item);
      }
    }

    /// <summary>
    /// Removes an element; the later ones move up.
    /// </summary>
    public bool Remove(TBso a_item) {
      if (!m_items.Remove(a_item)) {
        return false;
      }
      a_item.ParentRecord = null;
      return true;
    }

    /// <summary>
    /// Removes the element named <paramref name="a_name"/>.
    /// </summary>
    public bool Remove(string a_name) {
      var item = this[a_name];
      return item != null && Remove(item);
    }

    /// <summary>
    /// The position of an element, or -1.
    /// </summary>
    public int IndexOf(TBso a_item) => m_items.IndexOf(a_item);

    public IEnumerator<TBso> GetEnumerator() => m_items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>
  /// A schema: one root record and everything under it.
  /// </summary>
  [Serializable]
  public class SchemaSpec {
    private RecordSpec m_rootRecord;

    /// <summary>
    /// A schema without a root record.
    /// </summary>
    public SchemaSpec() {
    }

    /// <summary>
    /// A schema with <paramref name="a_root"/> as its root record.
    /// </summary>
    public SchemaSpec(RecordSpec a_root) {
      RootRecord = a_root;
    }

    /// <summary>
    /// Gets or sets the root record.
    /// </summary>
    public RecordSpec RootRecord {
      get { return m_rootRecord; }
      set {
        m_rootRecord = value;
        if (value != null) {
          value.Schema = this;
        }
      }
    }

    /// <summary>
    /// Gets whether the schema can no longer be changed.
    /// </summary>
    public bool IsReadonly { get; private set; }

    /// <summary>
    /// Gets whether the schema was marked as runtime.
    /// </summary>
    public bool IsRuntime { get; private set; }

    /// <summary>
    /// The root record; throws when there is none.
    /// </summary>
    public RecordSpec RootRecordSafe() {
      return RootRecord ?? throw new SchemaException("The schema has no root record.");
    }

    /// <summary>
    /// A schema stands for its root record.
    /// </summary>
    public static implicit operator RecordSpec(SchemaSpec a_schema) => a_schema?.RootRecord;

    /// <summary>
    /// A deep copy of the schema (never read-only).
    /// </summary>
    public SchemaSpec Clone() {
      var clone = new SchemaSpec();
      if (RootRecord != null) {
        clone.RootRecord = RootRecord.Clone(clone, false, true, true);
      }
      clone.IsRuntime = IsRuntime;
      return clone;
    }

    /// <summary>
    /// Marks the schema and its records as runtime; returns it.
    /// </summary>
    public SchemaSpec SetRuntime() {
      IsRuntime = true;
      RootRecord?.SetRuntimeRecursive();
      return this;
    }

    /// <summary>
    /// Makes the schema read-only; returns it.
    /// </summary>
    public SchemaSpec Freeze() {
      IsReadonly = true;
      RootRecord?.Freeze();
      return this;
    }

    /// <summary>
    /// Visits every object of the schema, depth first.
    /// </summary>
    public void DFS(Action<BaseSchemaObject> a_visitor) {
      RootRecord?.DFS(a_visitor);
    }
  }

  /// <summary>
  /// Annotation helpers that keep the type of the schema object.
  /// </summary>
  public static class SchemaObjectExtensions {
    /// <summary>
    /// Puts <paramref name="a_annotation"/> on the object; with <paramref name="a_overwriteExisting"/>
    /// an annotation of the same type is replaced, else it is kept and the new one ignored.
    /// </summary>
    public static T SetAnnotation<T>(this T a_object, AnnotationBase a_annotation, bool overwriteExisting = false) where T : BaseSchemaObject {
      if (a_object.Annotations.Any(i => i.GetType() == a_annotation.GetType()) && !overwriteExisting) {
        return a_object;
      }
      a_object.ReplaceAnnotation(a_annotation);
      return a_object;
    }
  }

  /// <summary>
  /// How serious a schema error is.
  /// </summary>
  public enum ErrorStatus {
    Warning,
    Error,
    Fatal
  }

  /// <summary>
  /// A problem found while processing a schema.
  /// </summary>
  [Serializable]
  public class SchemaError {
    public SchemaError(ErrorStatus a_status, string a_message) {
      Status = a_status;
      Message = a_message;
    }

    /// <summary>
    /// Gets how serious the problem is.
    /// </summary>
    public ErrorStatus Status { get; }

    /// <summary>
    /// Gets the text.
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// Gets the text.
    /// </summary>
    public string Description => Message;

    public override string ToString() => Status + ": " + Message;
  }

  /// <summary>
  /// A schema could not be read or resolved.
  /// </summary>
  [Serializable]
  public class SchemaException : Exception {
    public SchemaException(string a_message) : base(a_message) {
    }
  }
}
