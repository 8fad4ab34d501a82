using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Log.MessageExtensions
{
  /// <summary>
  /// A structured log message: a title and named values, possibly nested messages.
  /// </summary>
  public interface ILogMessageCreatable
  {
    string Title { get; }

    ILogMessageCreatable Add(string a_name, string a_value);

    ILogMessageCreatable Add(ILogMessageCreatable a_message);

    /// <summary>
    /// Gets the message as text: the title, then each value as "name: value", nested messages indented.
    /// </summary>
    string CreateMessage();
  }

  /// <summary>
  /// Creates structured log messages.
  /// </summary>
  public static class LogMessageCreator
  {
    public static ILogMessageCreatable Create(string a_title)
    {
      return new Internal.LogMessage(a_title);
    }
  }

  /// <summary>
  /// Writes structured messages to a log.
  /// </summary>
  public static class LoggerMessageExtensions
  {
    public static void LogInfo(this ILogger a_logger, string a_source, ILogMessageCreatable a_message)
    {
      a_logger.LogInfo(a_source, a_message.CreateMessage());
    }
  }
}
