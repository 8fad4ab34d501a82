/*
 * Collects the findings of an integrity check and rates them together by the gravest one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RentaRel.archITekt.Core.Integrity {
  public class IntegrityCheck : Collection<IntegrityCheckItem> {
    /// <summary>
    /// The gravest finding; Ok when there is none.
    /// </summary>
    public IntegrityStatus Status => this.Select(i => (IntegrityStatus)i.Status).DefaultIfEmpty(IntegrityStatus.Ok).Max();

    public IEnumerable<IntegrityCheckItem> CheckItems => this;

    public void AddRange(IEnumerable<IntegrityCheckItem> a_items) {
      // Copying first lets a caller pass this check itself, or a query over it, without adding to
      // what is being enumerated.
      foreach (var item in a_items.ToList())
        Add(item);
    }
  }
}
