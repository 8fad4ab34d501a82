namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// The context an integrity check runs in.
  /// </summary>
  public class IntegrityContext {
  }
}
