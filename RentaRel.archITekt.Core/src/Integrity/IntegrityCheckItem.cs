namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// One finding of an integrity check.
  /// </summary>
  public class IntegrityCheckItem {
    /// <summary>
    /// Initializes a new instance of the <see cref="IntegrityCheckItem"/> class.
    /// </summary>
    public IntegrityCheckItem(string a_message, IntegrityCheckStatus a_status) {
      Message = a_message;
      Status = a_status;
    }

    /// <summary>
    /// Gets the message.
    /// </summary>
    public string Message { get; }

    /// <summary>
    /// Gets the status.
    /// </summary>
    public IntegrityCheckStatus Status { get; }
  }
}
