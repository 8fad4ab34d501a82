using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Log
{
  /// <summary>
  /// Reads entries back from a stored application log.
  /// </summary>
  public interface ILogReaderExt
  {
    IEnumerable<LogItem> Read(LogReaderFilter a_filter);
  }

  /// <summary>
  /// Which entries to read: those whose message contains <see cref="Message"/>, from entry <see cref="Begin"/> on,
  /// created in the range given, one page at a time.
  /// </summary>
  public class LogReaderFilter
  {
    public string Message { get; set; }

    /// <summary>
    /// Gets or sets how many characters of a message are compared; -1 for the whole message.
    /// </summary>
    public int SubstringCount { get; set; }

    /// <summary>
    /// Gets or sets the first entry id read.
    /// </summary>
    public int Begin { get; set; }

    public DateTime? CreatedAfterOrEqual { get; set; }

    public DateTime? CreatedBefore { get; set; }

    public int PageSize { get; set; } = int.MaxValue;

    public int PageIndex { get; set; }
  }
}
