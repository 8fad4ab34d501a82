using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// A right or a group of rights in the rights tree, with the roles that hold it.
  /// </summary>
  [Serializable]
  public class RightDefinition {
    public RightInfo Info { get; set; }

    public string Description { get; set; }

    /// <summary>The id of the group above, or null at the top.</summary>
    public Guid? ParentId { get; set; }

    /// <summary>A group only gathers rights; roles are held by the rights under it.</summary>
    public bool IsGroup { get; set; }

    public List<string> Roles { get; set; } = new List<string>();
  }

  /// <summary>
  /// The identity of a right.
  /// </summary>
  [Serializable]
  public class RightInfo {
    public Guid Id { get; set; }

    public string Name { get; set; }
  }
}
