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

    /// <summary>
    /// The name of what the finding is about, if any.
    /// </summary>
    public string TargetName { get; set; }

    /// <summary>
    /// The fault found, if any.
    /// </summary>
    public System.Exception Exception { get; set; }
  }
}
