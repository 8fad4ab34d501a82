using System.Collections.Generic;

namespace RentaRel.Framework.Data.Entities.HistoryLog.Domain
{
  /// <summary>
  /// One object touched by a changeset: its id and type, how it changed (a ChangeType name), its place among the
  /// changeset's objects, and the properties that changed.
  /// </summary>
  public class HistoryLogObjectInfo
  {
    public long Id { get; set; }
    public string ObjectId { get; set; }
    public string ObjectType { get; set; }
    public string ChangeType { get; set; }
    public int? Number { get; set; }
    public int? ParentNumber { get; set; }
    public long ChangesetId { get; set; }
    public virtual HistoryLogChangeset Changeset { get; set; }
    public virtual ICollection<HistoryLogPropertyChange> PropertyChangeList { get; set; } = new List<HistoryLogPropertyChange>();
  }
}
