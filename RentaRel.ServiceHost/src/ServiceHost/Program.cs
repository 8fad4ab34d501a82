using System;
using System.Configuration;
using Topshelf;
using Topshelf.ServiceConfigurators;
using RentaRel.BusinessPlatform.Core;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Log;

namespace RentaRel.ServiceHost {

  internal static class Program {
    #region Fields

    private const string LogSource = "ServiceEvents";
    private const string ServiceDescription = "RentaRel services hosting service.";

    /// <summary>
    /// Read lazily on first use, so app.config is consulted once; a missing, empty or
    /// whitespace-only setting falls back to the default.
    /// </summary>
    private static readonly Lazy<string> Sm_serviceName = new Lazy<string>(() => GetAppSettingOrDefault("SERVICE_NAME", "RentaRel_ServiceHost"));
    private static readonly Lazy<string> Sm_serviceDisplayName = new Lazy<string>(() => GetAppSettingOrDefault("SERVICE_DISPLAY_NAME", "RentaRel Service Host"));

    #endregion // Fields

    #region Enumerations

    /// <summary>
    /// Values match the Windows console control signals passed to the handler; only
    /// CTRL_CLOSE_EVENT is acted on.
    /// </summary>
    private enum CtrlType {
      CTRL_C_EVENT        = 0,
      CTRL_BREAK_EVENT    = 1,
      CTRL_CLOSE_EVENT    = 2,
      CTRL_LOGOFF_EVENT   = 5,
      CTRL_SHUTDOWN_EVENT = 6,
    }

    #endregion // Enumerations

    #region Public Methods

    #region AfterInstall()

    /// <summary>
    /// Logs success informational event after installation completes.
    /// </summary>
    /// <param name="a_setings">Installation settings.</param>
    public static void AfterInstall(Topshelf.Runtime.InstallHostSettings a_setings)
    {
      // The instance part is appended only when an instance name is set, so plain installs log
      // without a trailing ", instance:".
      Logger.LogInfo(LogSource, "{0} installed (start mode: {1}, account: {2}{3})", null, a_setings.Name, a_setings.StartMode, 
        a_setings.Credentials.Account, String.IsNullOrEmpty(a_setings.InstanceName) ? String.Empty : ", instance: " + a_setings.InstanceName);
      // Flushed at once because the installer process may exit before buffered log entries are
      // written.
      Logger.Flush();
    }

    #endregion // AfterInstall()

    #region AfterUninstall()

    /// <summary>
    /// Logs success informational event after uninstallation completes.
    /// </summary>
    public static void AfterUninstall()
    {
      // Uses the configured service name, since uninstall settings are not passed in here.
      Logger.LogInfo(LogSource, "{0} uninstalled.", null, Sm_serviceName.Value);
      Logger.Flush();
    }

    #endregion // AfterUninstall()

    #endregion // Public Methods

    #region Private Methods

    #region Main()

    /// <summary>
    /// Application entry point.
    /// </summary>
    /// <param name="args">Command line parameters.</param>
    /// <returns>Process exit code.</returns>
    static int Main(string[] args)
    {
      // Failures from host setup or run are logged as terminating and then rethrown, so the
      // process still ends with the original exception.
      try {
        // The environment configurator wraps the whole host lifetime and is disposed only after
        // Run returns.
        using (new EnvironmentConfigurator()) {
          // Subscribed before the host is built so errors during host configuration and run are
          // also logged.
          AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
          // Topshelf's exit code enum is returned as the process exit code.
          return (int)HostFactory.New(c => {
            c.SetServiceName(Sm_serviceName.Value);
            c.SetDisplayName(Sm_serviceDisplayName.Value);
            c.SetDescription(ServiceDescription);
            // The service start waits for the Event Log service, which the logger may write to.
            c.DependsOnEventLog();
            c.AfterInstall(AfterInstall);
            c.AfterUninstall(AfterUninstall);
            // The service instance is just its name string; all real work is in the static start
            // and stop callbacks.
            c.Service<string>(sc => {
              sc.ConstructUsing(() => Sm_serviceName.Value);
              sc.BeforeStartingService(BeforeStarting);
              sc.BeforeStoppingService(BeforeStopping);
              sc.WhenStarted(WhenStarted);
              sc.WhenStopped(WhenStopped);
            });
          }).Run();
        }
      } catch (Exception e) {
        LogException(e, true);
        throw;
      }
    }

    #endregion // Main()

    #region BeforeStarting()

    /// <summary>
    /// TopShelf event invoked before the service is started.
    /// </summary>
    /// <param name="a_context">The host control context.</param>
    private static void BeforeStarting(HostControl a_context)
    {
      // Startup asks the service controller for 60 extra seconds so platform initialization is not
      // treated as a hung start.
      a_context.RequestAdditionalTime(TimeSpan.FromSeconds(60));
    }

    #endregion // BeforeStarting()

    #region BeforeStopping()

    /// <summary>
    /// TopShelf event invoked before the service is stopped.
    /// </summary>
    /// <param name="a_context">The host control context.</param>
    private static void BeforeStopping(HostControl a_context)
    {
      // Stopping likewise gets 60 extra seconds for teardown.
      a_context.RequestAdditionalTime(TimeSpan.FromSeconds(60));

      // The node is marked as stopping before teardown begins, so status readers see the
      // transition.
      CommonNodeEnvSetup.SetStatusStopping(EnvNode.Default, true);
    }

    #endregion // BeforeStopping()

    #region WhenStarted()

    /// <summary>
    /// TopShelf event invoked when the service is started.
    /// </summary>
    /// <param name="a_service">The service name.</param>
    /// <param name="a_context">The host control context.</param>
    /// <returns><see langword="true"/> if started sucessfully, <see langword="false"/> otherwise.</returns>
    private static bool WhenStarted(string a_service, HostControl a_context)
    {
      try {
        // Platform initialization must come before diagnostics and status reporting, which depend
        // on the initialized components.
        ApplicationLifecycleManager.Instance.Initialize(PlatformElementType.Server.ToString());
        DiagnosticsInitializer.Init();

        // Node status becomes OK only after initialization succeeded.
        CommonNodeEnvSetup.SetStatusOk(EnvNode.Default, false);

        Logger.LogInfo(LogSource, "{0} started.", null, a_service);
        // Dynamic log configuration is enabled only after the start message is written.
        Logger.SwitchDynamicConfiguration(true);

        // Hooks console close only when running as a console app; as a service this does nothing.
        SetConsoleCtrlHandler(a_context);

        return true;
      } catch (Exception e) {
        // Partial startup is torn down first; a failure during that cleanup is swallowed so the
        // original exception is the one logged and rethrown.
        try { WhenStopped(a_service); } catch { }
        LogException(e, true);
        throw;
      }
    }

    #endregion // WhenStarted()

    #region WhenStopped()

    /// <summary>
    /// TopShelf event invoked when the service is stopped.
    /// </summary>
    /// <param name="a_service">The service name.</param>
    private static void WhenStopped(string a_service)
    {
      try {
        // Teardown runs before the node is marked stopped, so the status reflects the finished
        // shutdown.
        ApplicationLifecycleManager.Instance.Teardown();

        CommonNodeEnvSetup.SetStatusStopped(EnvNode.Default, true);

        Logger.LogInfo(LogSource, "{0} stopped.", null, a_service);
        Logger.Flush();
      } catch (Exception e) {
        LogException(e, true);
        // Rethrown after logging so the host still sees the stop as failed.
        throw;
      }
    }

    #endregion // WhenStopped()

    #region Event handlers

    /// <summary>
    /// Handles unhandled exceptions of the application domain.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Event data.</param>
    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      // Non-terminating exceptions are logged as errors; terminating ones also set the node status
      // to error.
      LogException((Exception)e.ExceptionObject, e.IsTerminating);
    }

    #endregion // Event handlers

    #region GetAppSettingOrDefault()

    /// <summary>
    /// Gets a configuration parameter from the AppSettings section, or a default value if specified key is not found.
    /// </summary>
    /// <param name="a_key">AppSettings key name.</param>
    /// <param name="a_default">Default value.</param>
    /// <returns>Configuration value, or default value if value not found in AppSettings section.</returns>
    private static string GetAppSettingOrDefault(string a_key, string a_default)
    {
      var value = ConfigurationManager.AppSettings[a_key];
      // Whitespace-only values count as missing; any other value is returned trimmed.
      return String.IsNullOrWhiteSpace(value) ? a_default : value.Trim();
    }

    #endregion // GetAppSettingOrDefault()

    #region LogException()

    /// <summary>
    /// Logs an exception that wasn't properly handled elsewhere.
    /// </summary>
    /// <param name="a_exception">The causing exception.</param>
    /// <param name="a_isTerminating">Specifies whether the exception is causing the service to terminate.</param>
    private static void LogException(Exception a_exception, bool a_isTerminating)
    {
      if (a_isTerminating) {
        // Only terminating exceptions change the node status, carrying the exception message.
        CommonNodeEnvSetup.SetStatusError(EnvNode.Default, true, a_exception.Message);
        Logger.LogFatal(LogSource, "Unhandled exception occurred: {0}", a_exception, a_exception.Message);
      } else
        Logger.LogError(LogSource, "Unhandled exception occurred: {0}", a_exception, a_exception.Message);

      // Flushed immediately because the process may end right after this call.
      Logger.Flush();
    }

    #endregion // LogException()

    #region SetConsoleCtrlHandler()

    /// <summary>
    /// Sets an Console Control handler 
    /// </summary>
    /// <param name="a_context">The host control context.</param>
    private static void SetConsoleCtrlHandler(HostControl a_context)
    {
      // Kernel32 exists on Windows only; elsewhere (Mono) the console close handler is not set.
      if (a_context is Topshelf.Hosts.ConsoleRunHost && Environment.OSVersion.Platform == PlatformID.Win32NT) {
        // The delegate is kept in a static field so it stays reachable while native code holds the
        // callback.
        Sm_handler += new EventHandler(Handler);
        SetConsoleCtrlHandler(Sm_handler, true);
      }
    }

    #endregion // SetConsoleCtrlHandler()

    #region Windows API

    #region SetConsoleCtrlHandler()

    private delegate bool EventHandler(CtrlType sig);
    static EventHandler Sm_handler;

    /// <summary>
    /// Native registration of a console control callback in Kernel32.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
    private static extern bool SetConsoleCtrlHandler(EventHandler handler, bool add);

    #endregion // SetConsoleCtrlHandler()

    #region Handler()

    private static bool Handler(CtrlType sig)
    {
      // Closing the console window gives no Topshelf stop, so the platform is stopped here before
      // exiting with code 0.
      if (sig == CtrlType.CTRL_CLOSE_EVENT) {
        WhenStopped(Sm_serviceName.Value);
        Environment.Exit(0);
        return true;
      }

      // Returning false passes other signals, such as Ctrl+C, on to the next handler, which
      // Topshelf uses for its own stop.
      return false;
    }

    #endregion // Handler()

    #endregion // Windows API

    #endregion // Private Methods
  }
}
