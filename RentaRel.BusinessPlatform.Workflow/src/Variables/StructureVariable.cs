using System;

namespace RentaRel.BusinessPlatform.Workflow.Variables
{
  /// <summary>
  /// A variable holding a data element of a data structure (identified by the structure's version).
  /// </summary>
  [Serializable]
  public class StructureVariable
  {
    /// <summary>
    /// Gets or sets the version of the data structure.
    /// </summary>
    public Guid Id { get; set; }
  }
}
