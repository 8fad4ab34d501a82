using System;

namespace RentaRel.BusinessPlatform.Workflow.Variables
{
  /// <summary>
  /// A data element: its row id in the table of a data structure, and the structure's version.
  /// </summary>
  [Serializable]
  public class DataElementInfo
  {
    public DataElementInfo(int a_id, Guid a_versionId)
    {
      Id = a_id;
      VersionId = a_versionId;
    }

    public int Id { get; }

    public Guid VersionId { get; }

    public override string ToString() => VersionId + ":" + Id;
  }
}
