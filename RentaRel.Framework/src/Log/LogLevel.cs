namespace RentaRel.Framework.Log
{
  /// <summary>
  /// The severity of a log entry, from the most detailed to the most severe.
  /// </summary>
  public enum LogLevel
  {
    Trace,
    FullDebug,
    Debug,
    Info,
    Warning,
    Error,
    Fatal,
    INFO = Info,
    WARNING = Warning,
    ERROR = Error
  }
}
