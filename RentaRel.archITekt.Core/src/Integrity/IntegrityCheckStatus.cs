namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// How serious an integrity finding is.
  /// </summary>
  public enum IntegrityCheckStatus {
    /// <summary>
    /// The definition is wrong.
    /// </summary>
    Error
  }
}
