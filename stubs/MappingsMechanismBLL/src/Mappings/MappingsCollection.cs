// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
using System;
using System.Collections.Generic;

namespace MappingsMechanismBLL.Mappings
{
  /// <summary>
  /// One mapping: the value at a source (data source and name) is written to a target name.
  /// </summary>
  [Serializable]
  public class Mapping
  {
    public string SourceDataSource { get; set; }

    public string Source { get; set; }

    public string Target { get; set; }
  }

  /// <summary>
  /// Mappings run together.
  /// </summary>
  [Serializable]
  public class MappingsCollection : List<Mapping>
  {
  }
}
