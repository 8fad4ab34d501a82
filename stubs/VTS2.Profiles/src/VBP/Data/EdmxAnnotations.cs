// Stands in for the VTS2 business platform profile's schema annotations (VTS2.Profiles.VBP.Data): a record or field
// of a VTS2 schema that stands for a table or column of a data module structure.
using System;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace VTS2.Profiles.VBP.Data {
  /// <summary>
  /// Marks a record as the records of the data module structure <see cref="StructureId"/>; a record reached through
  /// a dictionary navigation property names that dictionary in <see cref="NavProperty"/>.
  /// </summary>
  [Serializable]
  public class AEdmxRec : AnnotationBase, IStructureAnnotation {
    /// <summary>
    /// Gets or sets the id (version) of the data module structure.
    /// </summary>
    public Guid StructureId { get; set; }

    /// <summary>
    /// Gets or sets the navigation property the record is reached through; null for a root record.
    /// </summary>
    public EdmxNavProperty NavProperty { get; set; }

    /// <summary>
    /// Gets or sets the entity (table) of the structure the record stands for.
    /// </summary>
    public EdmxEntityInfo TargetEI { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "Edmx: " + StructureId;
  }

  /// <summary>
  /// A navigation property of a data module structure; for a dictionary, the dictionary's structure and collection.
  /// </summary>
  [Serializable]
  public class EdmxNavProperty {
    public Guid DictionaryStructureId { get; set; }

    public Guid DictionaryCollectionId { get; set; }
  }

  /// <summary>
  /// An entity (table) of a data module structure.
  /// </summary>
  [Serializable]
  public class EdmxEntityInfo {
    public string Name { get; set; }
  }

  /// <summary>
  /// Marks a field as a column of a data module structure.
  /// </summary>
  [Serializable]
  public class AEdmxField : AnnotationBase {
    /// <summary>
    /// Gets or sets the column name.
    /// </summary>
    public string Column { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "Edmx: " + Column;
  }
}
