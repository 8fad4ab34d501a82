namespace RentaRel.Framework.Data.Entities.HistoryLog.Domain
{
  /// <summary>
  /// One changed property of a logged object, with its old and new value as text.
  /// </summary>
  public class HistoryLogPropertyChange
  {
    public long Id { get; set; }
    public long ObjectInfoId { get; set; }
    public string Name { get; set; }
    public string FieldType { get; set; }
    public string OldValue { get; set; }
    public string NewValue { get; set; }
    public virtual HistoryLogObjectInfo ObjectInfo { get; set; }
  }
}
