using System;
using RentaRel.VersionServer;

namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// The element a new one is made from (e.g. the record whose form opened this one): its id, its data structure
  /// and the path of the relation that links the new element to it.
  /// </summary>
  [Serializable]
  public class DataElementInfo {
    public int? ElementId { get; set; }

    public VersionId StructureVersion { get; set; }

    public string PrecedentElementRelationPath { get; set; }
  }
}
