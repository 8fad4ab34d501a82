using System.Collections.ObjectModel;

namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// The findings of an integrity check; empty when nothing is wrong.
  /// </summary>
  public class IntegrityCheck : Collection<IntegrityCheckItem> {
  }
}
