namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// A definition that can check its own integrity.
  /// </summary>
  public interface IIntegrity {
    /// <summary>
    /// Checks the definition and returns what was found.
    /// </summary>
    IntegrityCheck Check(IntegrityContext a_context);
  }
}
