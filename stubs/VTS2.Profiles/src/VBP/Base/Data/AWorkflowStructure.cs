// Stands in for the VTS2 business platform profile's workflow annotation (VTS2.Profiles.VBP.Base.Data): a field of a
// workflow's record that holds a record of a data structure.
using System;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace VTS2.Profiles.VBP.Base.Data {
  /// <summary>
  /// Names (as the text of its id) the data structure the field's values belong to.
  /// </summary>
  [Serializable]
  public class AWorkflowStructure : AnnotationBase {
    public string Value { get; set; }

    public override string Describe(BaseSchemaObjectF a_parentSchemaObject) => "Structure: " + Value;
  }
}
