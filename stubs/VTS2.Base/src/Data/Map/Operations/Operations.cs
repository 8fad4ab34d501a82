// Stands in for VTS2.Base.Data.Map.Operations, the schema operations a VTS2 "map in place" applies to a record schema, and the VTS2.Base.Data.Map mapping annotations (constant, copy, expression) they set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;
using VTS2.Base.Data.Map;

namespace VTS2.Base.Data.Map.Operations {
  /// <summary>
  /// One step of a schema map: it changes the schema at <see cref="SchemaPath"/> and, at run time,
  /// the data shaped by it.
  /// </summary>
  [Serializable]
  public abstract class SimpleSchemaOperation {
    /// <summary>
    /// Gets or sets the path the operation works on.
    /// </summary>
    [XmlIgnore]
    public SchemaPath SchemaPath { get; set; }

    /// <summary>
    /// Gets or sets the path as text (for storing).
    /// </summary>
    [XmlAttribute("Path")]
    public string SchemaPathText {
      get { return SchemaPath?.ToString(); }
      set { SchemaPath = value == null ? null : new SchemaPath(value); }
    }

    /// <summary>
    /// Changes <paramref name="a_root"/> (the record the map works on); problems go to <paramref name="a_errors"/>.
    /// </summary>
    public abstract void ApplySchema(RecordSpec a_root, IList<SchemaError> a_errors);

    /// <summary>
    /// Changes the data of <paramref name="a_record"/>, shaped by the schema before the operation.
    /// </summary>
    public virtual void ApplyData(DataRecord a_record, MapDataContext a_context) {
    }

    /// <summary>
    /// A copy of the operation.
    /// </summary>
    public virtual SimpleSchemaOperation CloneOperation() {
      return (SimpleSchemaOperation)MemberwiseClone();
    }

    public override string ToString() => GetType().Name.Replace("Operation", string.Empty) + " " + SchemaPath;
  }

  /// <summary>
  /// Adds a field or record under the record at <see cref="SimpleSchemaOperation.SchemaPath"/>.
  /// </summary>
  [Serializable]
  public class AddSchemaElementOperation : SimpleSchemaOperation {
    /// <summary>
    /// Gets or sets the field or record added.
    /// </summary>
    [XmlIgnore]
    public BaseSchemaObject ObjectToAdd { get; set; }

    public override void ApplySchema(RecordSpec a_root, IList<SchemaError> a_errors) {
      var target = a_root.TryResolveElement(SchemaPath) as RecordSpec;
      if (target == null) {
        a_errors.Add(new SchemaError(ErrorStatus.Fatal, "Record '" + SchemaPath + "' was not found."));
        return;
      }
      if (ObjectToAdd is FieldSpec field) {
        if (target.Fields[field.Name] != null) {
          a_errors.Add(new SchemaError(ErrorStatus.Fatal, "Field '" + field.Name + "' already exists in '" + SchemaPath + "'."));
          return;
        }
        target.Fields.Add(field.Clone(a_root.Schema));
      } else if (ObjectToAdd is RecordSpec record) {
        target.ChildRecords.Add(record.Clone(a_root.Schema, false, true, true));
      }
    }
  }

  /// <summary>
  /// Removes the field or record at <see cref="SimpleSchemaOperation.SchemaPath"/>.
  /// </summary>
  [Serializable]
  public class DeleteSchemaElementOperation : SimpleSchemaOperation {
    public override void ApplySchema(RecordSpec a_root, IList<SchemaError> a_errors) {
      var element = a_root.TryResolveElement(SchemaPath);
      if (element?.ParentRecord == null) {
        a_errors.Add(new SchemaError(ErrorStatus.Fatal, "Element '" + SchemaPath + "' was not found."));
        return;
      }
      element.ParentRecord.RemoveChild(element);
    }
  }

  /// <summary>
  /// Copies the field or record at <see cref="SimpleSchemaOperation.SchemaPath"/> under a new
  /// name beside it.
  /// </summary>
  [Serializable]
  public class CloneRenameSelectOperation : SimpleSchemaOperation {
    /// <summary>
    /// Gets or sets the name of the copy.
    /// </summary>
    [XmlAttribute]
    public string NewName { get; set; }

    public override void ApplySchema(RecordSpec a_root, IList<SchemaError> a_errors) {
      var element = a_root.TryResolveElement(SchemaPath);
      if (element?.ParentRecord == null) {
        a_errors.Add(new SchemaError(ErrorStatus.Fatal, "Element '" + SchemaPath + "' was not found."));
        return;
      }
      if (element is FieldSpec field) {
        var copy = field.Clone(a_root.Schema);
        copy.Name = NewName;
        element.ParentRecord.Fields.Add(copy);
      } else if (element is RecordSpec record) {
        var copy = record.Clone(a_root.Schema, false, true, true);
        copy.Name = NewName;
        element.ParentRecord.ChildRecords.Add(copy);
      }
    }

    public override void ApplyData(DataRecord a_record, MapDataContext a_context) {
      var field = a_context.Schema.TryResolveElement(SchemaPath) as FieldSpec;
      var copy = field?.ParentRecord.Fields[NewName];
      if (field == null || copy == null) {
        return;
      }
      foreach (var record in a_context.RecordsOf(a_record, field.ParentRecord)) {
        record[copy.Idx] = record[field.Idx];
      }
    }
  }

  /// <summary>
  /// Sets annotations on the field at <see cref="SimpleSchemaOperation.SchemaPath"/>.
  /// </summary>
  [Serializable]
  public class AnnotationSetOperation : SimpleSchemaOperation {
    /// <summary>
    /// Gets or sets the annotations set.
    /// </summary>
    [XmlIgnore]
    public List<AnnotationBase> AnnotationsToSet { get; set; } = new List<AnnotationBase>();

    public override void ApplySchema(RecordSpec a_root, IList<SchemaError> a_errors) {
      var element = a_root.TryResolveElement(SchemaPath);
      if (element == null) {
        a_errors.Add(new SchemaError(ErrorStatus.Fatal, "Element '" + SchemaPath + "' was not found."));
        return;
      }
      foreach (var annotation in AnnotationsToSet) {
        element.SetAnnotation(annotation.CloneAnnotation(), true);
      }
    }

    public override SimpleSchemaOperation CloneOperation() {
      var clone = (AnnotationSetOperation)base.CloneOperation();
      clone.AnnotationsToSet = AnnotationsToSet.Select(i => i.CloneAnnotation()).ToList();
      return clone;
    }
  }

  /// <summary>
  /// Computes the value of the field at <see cref="SimpleSchemaOperation.SchemaPath"/> from a
  /// mapping annotation (a constant, a copy or an expression), optionally changing its type.
  /// </summary>
  [Serializable]
  public class ResolveFieldValueOperation : AnnotationSetOperation {
    /// <summary>
    /// Gets or sets the new type of the field; null keeps it.
    /// </summary>
    [XmlIgnore]
    public Vts2Type NewType { get; set; }

    public override void ApplySchema(RecordSpec a_root, IList<SchemaError> a_errors) {
      base.ApplySchema(a_root, a_errors);
      if (NewType != null && a_root.TryResolveElement(SchemaPath) is FieldSpec field) {
        field.Type = NewType;
      }
    }

    public override void ApplyData(DataRecord a_record, MapDataContext a_context) {
      var field = a_context.Schema.TryResolveElement(SchemaPath) as FieldSpec;
      var mapping = AnnotationsToSet.OfType<AnnotationsMappingBase>().LastOrDefault();
      if (field == null || mapping == null) {
        return;
      }
      foreach (var record in a_context.RecordsOf(a_record, field.ParentRecord)) {
        record[field.Idx] = field.Type.Convert(mapping.Evaluate(record, field, a_context));
      }
    }
  }
}

namespace VTS2.Base.Data.Map {
  /// <summary>
  /// An annotation telling how a field gets its value.
  /// </summary>
  [Serializable]
  public abstract class AnnotationsMappingBase : AnnotationBase {
    /// <summary>
    /// The value for <paramref name="a_field"/> in <paramref name="a_record"/>.
    /// </summary>
    public abstract object Evaluate(DataRecord a_record, FieldSpec a_field, MapDataContext a_context);
  }

  /// <summary>
  /// A constant value (written as text).
  /// </summary>
  [Serializable]
  public class AConst : AnnotationsMappingBase {
    public AConst() {
    }

    public AConst(string a_value) {
      Value = a_value;
    }

    [XmlAttribute]
    public string Value { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "= " + Value;

    public override object Evaluate(DataRecord a_record, FieldSpec a_field, MapDataContext a_context) => a_field.Type.Parse(Value);
  }

  /// <summary>
  /// The value of another field, at <see cref="Path"/> relative to the field's record.
  /// </summary>
  [Serializable]
  public class ACopy : AnnotationsMappingBase {
    public ACopy() {
    }

    public ACopy(string a_path) {
      Path = a_path;
    }

    [XmlAttribute]
    public string Path { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "<- " + Path;

    public override object Evaluate(DataRecord a_record, FieldSpec a_field, MapDataContext a_context) {
      var source = a_field.ParentRecord.TryResolveElement(new SchemaPath(Path)) as FieldSpec;
      return source == null ? null : a_context.ReadField(a_record, a_field.ParentRecord, source);
    }
  }

  /// <summary>
  /// The value of an expression evaluated in the field's record.
  /// </summary>
  [Serializable]
  public class AExpression : AnnotationsMappingBase {
    public AExpression() {
    }

    public AExpression(string a_value) {
      Value = a_value;
    }

    [XmlAttribute]
    public string Value { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "= " + Value;

    public override object Evaluate(DataRecord a_record, FieldSpec a_field, MapDataContext a_context) {
      return a_context.Evaluate(Value, a_field.ParentRecord, a_record);
    }
  }
}
