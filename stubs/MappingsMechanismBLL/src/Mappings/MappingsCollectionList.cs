// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
using System;
using System.Collections.Generic;

namespace MappingsMechanismBLL.Mappings
{
  /// <summary>
  /// Collections of mappings run one after another, each by its own executor.
  /// </summary>
  [Serializable]
  public class MappingsCollectionList : List<MappingsCollection>
  {
  }
}
