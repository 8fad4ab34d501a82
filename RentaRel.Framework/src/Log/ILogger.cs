using System;

namespace RentaRel.Framework.Log
{
  /// <summary>
  /// The log writer behind <see cref="Logger"/>.
  /// </summary>
  public interface ILogger
  {
    /// <summary>
    /// Tells whether entries of <paramref name="a_level"/> from <paramref name="a_source"/> are written.
    /// </summary>
    bool IsLogging(LogLevel a_level, string a_source);

    /// <summary>
    /// Writes one entry.
    /// </summary>
    void Log(string a_source, LogLevel a_level, string a_message, Exception a_exception);

    /// <summary>
    /// Writes an information entry.
    /// </summary>
    void LogInfo(string a_source, string a_message);

    /// <summary>
    /// Writes an error entry of the default source.
    /// </summary>
    void LogError(string a_message, Exception a_exception);
  }
}
