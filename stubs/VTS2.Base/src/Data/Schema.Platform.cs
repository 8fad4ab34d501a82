// Stands in for the VTS2 schema objects as the platform's data structures (archITekt.Core.Data), with what the form
// controls read of them.
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Core.Data;
using VTS2.Base.Data.SchemaRT;

namespace VTS2.Base.Data {
  public abstract partial class BaseSchemaObject : ISchemaObject {
    /// <summary>
    /// The first annotation of the type <paramref name="a_type"/> (or derived from it); null when there is none.
    /// </summary>
    public AnnotationBase GetAnnotation(System.Type a_type) => Annotations.FirstOrDefault(a_type.IsInstanceOfType);
  }

  public partial class FieldSpec : IFieldSpec {
    IFieldType IFieldSpec.Type => Type;

    /// <summary>
    /// VTS2 fields hold no audit values (the data module keeps those itself).
    /// </summary>
    public bool IsAuditType => false;

    public int AuditTypeValue => 0;
  }

  /// <summary>
  /// An annotation that names the data structure a record is kept in.
  /// </summary>
  public interface IStructureAnnotation {
    System.Guid StructureId { get; }
  }

  public partial class RecordSpec : IStructureRecordSpec {
    /// <summary>
    /// Gets the data structure the record is kept in, by its <see cref="IStructureAnnotation"/>.
    /// </summary>
    public System.Guid StructureVersionId => Annotations.OfType<IStructureAnnotation>().FirstOrDefault()?.StructureId ?? System.Guid.Empty;

    /// <summary>
    /// Gets or sets whether the records are the elements of a dictionary.
    /// </summary>
    public bool IsDictionary { get; set; }

    public IEnumerable<IFieldSpec> ChildFields => Fields;

    /// <summary>
    /// The field or record at <paramref name="a_path"/> (names joined with dots) from this record; null when there is none.
    /// </summary>
    public ISchemaObject GetStructObject(string a_path) => TryResolveElement(new SchemaPath(a_path.Replace('.', SchemaPath.Separator)));

    /// <summary>
    /// Gets the record this one stands for: the record its <see cref="ARecordRef"/> refers to, else itself.
    /// </summary>
    public RecordSpec TargetRecord {
      get {
        var refs = GetAnnotation<ARecordRef>()?.Refs;
        return string.IsNullOrEmpty(refs) ? this : ResolveRecord(new SchemaPath(refs))?.TargetRecord ?? this;
      }
    }

    /// <summary>
    /// Whether this record and <paramref name="a_other"/> were cloned from one prototype (or are one record).
    /// </summary>
    public bool HasCommonProto(RecordSpec a_other) => a_other != null && ProtoRoot(this) == ProtoRoot(a_other);

    private static RecordSpec ProtoRoot(RecordSpec a_record) {
      while (a_record.Prototype != null) {
        a_record = a_record.Prototype;
      }
      return a_record;
    }
  }

  public partial class RecordFData {
    /// <summary>
    /// A new data record of the record (<paramref name="a_withChildren"/>: with one record of each single child record
    /// under it); the flags <paramref name="a_withMultiple"/> and <paramref name="a_withDefaults"/> add a record of each
    /// repeating child and the fields' default values, which VTS2 schemas here have none of.
    /// </summary>
    public DataRecord CreateSimplestData(bool a_withMultiple, bool a_withChildren, bool a_withDefaults) {
      var record = new DataRecord(m_record);
      if (a_withChildren) {
        foreach (var child in m_record.ChildRecords.Where(c => a_withMultiple || !c.Multiple)) {
          record.AppendChild(child.FData.CreateSimplestData(a_withMultiple, a_withChildren, a_withDefaults));
        }
      }
      return record;
    }

    /// <summary>
    /// A new schema (<paramref name="a_schema"/>, or a new one) with a copy of the record as its root;
    /// <paramref name="a_asPrototype"/> keeps this record as the copy's prototype.
    /// </summary>
    public SchemaSpec WrapInNewSchema(bool a_asPrototype, SchemaSpec a_schema) {
      var schema = a_schema ?? new SchemaSpec();
      schema.RootRecord = m_record.Clone(schema, a_asPrototype, true, true);
      return schema;
    }
  }
}

namespace VTS2.Base.Data {
  public partial class DataRecord {
    /// <summary>
    /// Changes the schema of the record and its children to the record of <paramref name="a_data"/>.
    /// </summary>
    public void ForceSetSchema(RecordFData a_data) => ForceSetSchema(a_data.Record);

    /// <summary>
    /// Changes the schema of the record to <paramref name="a_spec"/>, and of its children too when
    /// <paramref name="a_withChildren"/>.
    /// </summary>
    public void ForceSetSchema(RecordSpecF a_spec, bool a_withChildren) {
      if (a_withChildren) {
        ForceSetSchema(a_spec);
      } else {
        RecordSpec = a_spec;
      }
    }
  }

  public partial class RecordFData {
    /// <summary>
    /// Gets the record the runtime data belongs to.
    /// </summary>
    public RecordSpec Record => m_record;
  }
}
