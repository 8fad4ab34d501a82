namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// How grave a finding of an integrity check is.
  /// </summary>
  public enum IntegrityCheckStatus {
    Ok = -2,
    Warning = -1,
    Error = 0
  }

  /// <summary>
  /// How grave the findings of an integrity check are, taken together (the gravest one; Ok when there is none).
  /// </summary>
  public enum IntegrityStatus {
    Ok = IntegrityCheckStatus.Ok,
    Warning = IntegrityCheckStatus.Warning,
    Error = IntegrityCheckStatus.Error
  }
}
