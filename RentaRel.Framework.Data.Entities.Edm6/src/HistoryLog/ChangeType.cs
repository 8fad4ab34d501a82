namespace RentaRel.Framework.Data.Entities.Edm6.HistoryLog
{
  /// <summary>
  /// What happened to an object in a logged change; its name is what HistoryLogObjectInfo.ChangeType holds.
  /// </summary>
  public enum ChangeType
  {
    New,
    Modify,
    Delete,
    NoChange
  }
}
