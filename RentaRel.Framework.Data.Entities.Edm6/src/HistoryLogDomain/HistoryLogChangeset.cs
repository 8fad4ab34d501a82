using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Data.Entities.HistoryLog.Domain
{
  /// <summary>
  /// One saved change: who made it and when, and the objects it touched.
  /// </summary>
  public class HistoryLogChangeset
  {
    public long Id { get; set; }
    public DateTime Date { get; set; }
    public string User { get; set; }
    public virtual ICollection<HistoryLogObjectInfo> ObjectInfoList { get; set; } = new List<HistoryLogObjectInfo>();
  }
}
