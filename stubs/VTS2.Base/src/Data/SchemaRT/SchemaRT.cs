// Stands in for VTS2.Base.Data.SchemaRT, the read-only (runtime) views of the VTS2 schema objects.
namespace VTS2.Base.Data.SchemaRT {
  /// <summary>
  /// Read-only view of a schema object.
  /// </summary>
  public interface BaseSchemaObjectF {
    /// <summary>
    /// Gets the name.
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets whether a value is always present.
    /// </summary>
    bool Mandatory { get; }

    /// <summary>
    /// Gets the position within the parent record (fields and records are counted apart).
    /// </summary>
    int Idx { get; }

    /// <summary>
    /// The first annotation of type <typeparamref name="T"/>; null when there is none.
    /// </summary>
    T GetAnnotation<T>() where T : AnnotationBase;
  }

  /// <summary>
  /// Read-only view of a field.
  /// </summary>
  public interface FieldSpecF : BaseSchemaObjectF {
    /// <summary>
    /// Gets the type of the field's values.
    /// </summary>
    Types.Vts2Type Type { get; }
  }

  /// <summary>
  /// A schema object that knows its place from the schema root.
  /// </summary>
  public interface IRootedBso : BaseSchemaObjectF {
    /// <summary>
    /// Gets the path from the schema root.
    /// </summary>
    SchemaPath PathFromRoot();
  }

  /// <summary>
  /// Read-only view of a record.
  /// </summary>
  public interface RecordSpecF : IRootedBso, RentaRel.archITekt.Core.Data.IRecordSpec {
    /// <summary>
    /// Gets whether the record repeats.
    /// </summary>
    bool Multiple { get; }

    /// <summary>
    /// Gets the fields of the record.
    /// </summary>
    SchemaObjCollection<FieldSpec, FieldSpecF> Fields { get; }

    /// <summary>
    /// Gets the child records of the record.
    /// </summary>
    SchemaObjCollection<RecordSpec, RecordSpecF> ChildRecords { get; }
  }
}
