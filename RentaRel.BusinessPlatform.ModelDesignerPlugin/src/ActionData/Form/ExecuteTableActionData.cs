using System;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin.ActionData.Form
{
  /// <summary>
  /// Runs a decision table (on a form of data structures, the table <see cref="TableId"/>).
  /// </summary>
  [Serializable]
  public class ExecuteTableActionData : ModelActionData
  {
    public VersionId TableId { get; set; }
  }
}
