using System;

namespace RentaRel.BusinessPlatform.Common.Navigation.Data {
  /// <summary>
  /// Navigation to the list choosing the elements related to an element.
  /// </summary>
  [Serializable]
  public class ChangeRelationNavigationData : ListNavigationData {
    /// <summary>
    /// The key of the relation being changed.
    /// </summary>
    public Guid RelationElementKey { get; set; }

    /// <summary>
    /// The structure of the related elements.
    /// </summary>
    public Guid RelationElementStructure { get; set; }

    public bool AllowMultipleSelection { get; set; }

    /// <summary>
    /// The script run on the calling page once the choice is made.
    /// </summary>
    public Callback Callback { get; set; }
  }
}
