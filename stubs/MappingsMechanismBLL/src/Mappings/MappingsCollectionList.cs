// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
using System;
using System.Collections.Generic;

namespace MappingsMechanismBLL.Mappings
{
  /// <summary>
  /// The mapping collections of a definition, each run by its own executor in turn.
  /// </summary>
  [Serializable]
  public class MappingsCollectionList : List<MappingsCollection>
  {
  }
}
