using System;
using System.Runtime.Serialization;

namespace RentaRel.BusinessPlatform.Workflow
{
  /// <summary>
  /// An input or output parameter of a workflow definition: its name, type and whether it may be empty.
  /// </summary>
  [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
  public class WorkflowParameterInfo
  {
    public WorkflowParameterInfo(string a_name, Type a_type, bool a_isNullable)
    {
      Name = a_name;
      Type = a_type;
      IsNullable = a_isNullable;
    }

    [DataMember]
    public string Name { get; set; }

    public Type Type { get; set; }

    /// <summary>
    /// Gets or sets the type's assembly-qualified name, the form the type travels in.
    /// </summary>
    [DataMember]
    public string TypeName
    {
      get { return Type?.AssemblyQualifiedName; }
      set { Type = value == null ? null : Type.GetType(value); }
    }

    [DataMember]
    public bool IsNullable { get; set; }
  }
}
