// Stands in for the VTS2 schema annotations: notes attached to schema objects (descriptions, record references, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data.SchemaRT;

namespace VTS2.Base.Data {
  /// <summary>
  /// A note attached to a schema object.
  /// </summary>
  [Serializable]
  public abstract class AnnotationBase {
    /// <summary>
    /// A short text for the note, as the designer shows it.
    /// </summary>
    public abstract string Describe(BaseSchemaObjectF a_parentSchemaObject);

    /// <summary>
    /// A copy of the note; the default copies the fields member by member.
    /// </summary>
    public virtual AnnotationBase CloneAnnotation() {
      return (AnnotationBase)MemberwiseClone();
    }
  }

  /// <summary>
  /// A description text of a schema object.
  /// </summary>
  [Serializable]
  public class ADescription : AnnotationBase {
    public ADescription() { }

    public ADescription(string a_value) {
      Value = a_value;
    }

    /// <summary>
    /// Gets or sets the text.
    /// </summary>
    public string Value { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => Value;
  }

  /// <summary>
  /// Marks a record as standing for the record at another path (<see cref="Refs"/>).
  /// </summary>
  [Serializable]
  public class ARecordRef : AnnotationBase {
    /// <summary>
    /// Gets or sets the path of the record referred to.
    /// </summary>
    public string Refs { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "Ref: " + Refs;
  }

  /// <summary>
  /// An annotation together with the schema object carrying it.
  /// </summary>
  public class AnnotationRef<T> where T : AnnotationBase {
    public AnnotationRef(T a_annotation, BaseSchemaObject a_parent) {
      A = a_annotation;
      ParentSchemaObj = a_parent;
    }

    /// <summary>
    /// Gets the annotation.
    /// </summary>
    public T A { get; }

    /// <summary>
    /// Gets the schema object carrying it.
    /// </summary>
    public BaseSchemaObject ParentSchemaObj { get; }
  }
}
