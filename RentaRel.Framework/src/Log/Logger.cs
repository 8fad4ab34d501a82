using System;
using NLog;
using NLog.Config;

namespace RentaRel.Framework.Log
{
  /// <summary>
  /// The application log: a static facade that writes through NLog, configured by the <c>nlog</c> section of the
  /// application configuration file (or <c>NLog.config</c>). The source of an entry is the NLog logger name.
  /// </summary>
  /// <remarks>
  /// A message with arguments is a <see cref="string.Format(string,object[])"/> pattern; a message without
  /// arguments is written as it is.
  /// </remarks>
  public static class Logger
  {
    /// <summary>
    /// The source of entries written without one.
    /// </summary>
    public const string DefaultSource = "RentaRel";

    private static readonly ILogger Sm_current = new NLogLogger();

    /// <summary>
    /// Gets the log writer.
    /// </summary>
    public static ILogger Current => Sm_current;

    #region Writing

    public static void Log(string a_source, LogLevel a_level, string a_message) =>
      Current.Log(a_source, a_level, a_message, null);

    public static void LogTrace(string a_format, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Trace, a_format, null, a_args);

    public static void LogDebug(string a_format, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Debug, a_format, null, a_args);

    public static void LogDebug(string a_source, string a_format, Exception a_exception = null, params object[] a_args) =>
      Write(a_source, LogLevel.Debug, a_format, a_exception, a_args);

    public static void LogInfo(string a_format, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Info, a_format, null, a_args);

    public static void LogInfo(string a_source, string a_format, Exception a_exception = null, params object[] a_args) =>
      Write(a_source, LogLevel.Info, a_format, a_exception, a_args);

    public static void LogWarning(string a_format, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Warning, a_format, null, a_args);

    public static void LogWarning(string a_format, Exception a_exception, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Warning, a_format, a_exception, a_args);

    public static void LogWarning(string a_source, string a_format, Exception a_exception = null, params object[] a_args) =>
      Write(a_source, LogLevel.Warning, a_format, a_exception, a_args);

    public static void LogError(string a_format, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Error, a_format, null, a_args);

    public static void LogError(string a_format, Exception a_exception, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Error, a_format, a_exception, a_args);

    public static void LogError(string a_source, string a_format, Exception a_exception = null, params object[] a_args) =>
      Write(a_source, LogLevel.Error, a_format, a_exception, a_args);

    public static void LogFatal(string a_format, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Fatal, a_format, null, a_args);

    public static void LogFatal(string a_format, Exception a_exception, params object[] a_args) =>
      Write(DefaultSource, LogLevel.Fatal, a_format, a_exception, a_args);

    public static void LogFatal(string a_source, string a_format, Exception a_exception = null, params object[] a_args) =>
      Write(a_source, LogLevel.Fatal, a_format, a_exception, a_args);

    private static void Write(string a_source, LogLevel a_level, string a_format, Exception a_exception, object[] a_args)
    {
      if (!Current.IsLogging(a_level, a_source))
        return;

      var message = a_args == null || a_args.Length == 0 ? a_format : string.Format(a_format, a_args);
      Current.Log(a_source, a_level, message, a_exception);
    }

    #endregion

    #region Control

    /// <summary>
    /// Tells whether debug entries of the default source are written.
    /// </summary>
    public static bool IsDebugEnabled() => Current.IsLogging(LogLevel.Debug, DefaultSource);

    /// <summary>
    /// Writes out all buffered entries.
    /// </summary>
    public static void Flush() => LogManager.Flush();

    /// <summary>
    /// Turns on or off the rereading of the log configuration whenever its file changes.
    /// </summary>
    public static void SwitchDynamicConfiguration(bool a_enabled)
    {
      if (LogManager.Configuration is XmlLoggingConfiguration configuration)
      {
        configuration.AutoReload = a_enabled;
        LogManager.Configuration = configuration;
      }
    }

    #endregion

    /// <summary>
    /// Writes through NLog, one NLog logger per source.
    /// </summary>
    private sealed class NLogLogger : ILogger
    {
      public bool IsLogging(LogLevel a_level, string a_source) =>
        LogManager.GetLogger(a_source ?? DefaultSource).IsEnabled(ToNLogLevel(a_level));

      public void Log(string a_source, LogLevel a_level, string a_message, Exception a_exception) =>
        LogManager.GetLogger(a_source ?? DefaultSource)
          .Log(new LogEventInfo(ToNLogLevel(a_level), a_source ?? DefaultSource, a_message) { Exception = a_exception });

      public void LogInfo(string a_source, string a_message) => Log(a_source, LogLevel.Info, a_message, null);

      public void LogError(string a_message, Exception a_exception) => Log(DefaultSource, LogLevel.Error, a_message, a_exception);

      private static NLog.LogLevel ToNLogLevel(LogLevel a_level)
      {
        switch (a_level)
        {
          case LogLevel.Trace:
          case LogLevel.FullDebug:
            return NLog.LogLevel.Trace;
          case LogLevel.Debug:
            return NLog.LogLevel.Debug;
          case LogLevel.Info:
            return NLog.LogLevel.Info;
          case LogLevel.Warning:
            return NLog.LogLevel.Warn;
          case LogLevel.Error:
            return NLog.LogLevel.Error;
          default:
            return NLog.LogLevel.Fatal;
        }
      }
    }
  }
}
