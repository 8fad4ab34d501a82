/*
 * Runs the workflow runtime as a Windows service or a console process through Topshelf. Main
 * describes the service and wires its lifecycle: Topshelf builds a WorkflowRuntimeEnvironment
 * through SetupEnvironment, then calls BeforeStarting, which clears DynamicCode, checks the
 * license, configures the application and runs diagnostics, cancelling the start if they fail.
 * WhenStarted follows, and on shutdown BeforeStopping and WhenStopped. The built environment is
 * also kept in a static field so the console close handler can stop it outside Topshelf's
 * callbacks. Failures go through LogException, which marks the node status as error when the
 * failure is terminating.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using RentaRel.BusinessPlatform.Core;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Workflow.Host.Resources.Lang;
using RentaRel.BusinessPlatform.Workflow.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks;
using RentaRel.BusinessPlatform.Workflow.Services.Runtime;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using RentaRel.Framework.Composition.Configuration;
using RentaRel.Framework.Composition.ServiceLocation;
using RentaRel.Framework.Data;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Environment.Configuration;
using RentaRel.Framework.Environment.Diagnostics;
using RentaRel.Framework.Log;
using Topshelf;
using Topshelf.Hosts;
using Topshelf.Runtime;
using Topshelf.ServiceConfigurators;
using RentaRel.archITekt.Core.License.Architekt;
namespace RentaRel.BusinessPlatform.Workflow.Host
{
    static class Program
    {
        /// <summary>
        /// Signature of the Win32 console control handler: returning true reports the signal as
        /// handled, and false lets the next registered handler see it.
        /// </summary>
        private delegate bool EventHandler(CtrlType sig);
        /// <summary>
        /// Console control signals with the numeric values Windows passes to the handler; only
        /// CTRL_CLOSE_EVENT is acted on.
        /// </summary>
        private enum CtrlType
        {
            CTRL_C_EVENT = 0,
            CTRL_BREAK_EVENT = 1,
            CTRL_CLOSE_EVENT = 2,
            CTRL_LOGOFF_EVENT = 5,
            CTRL_SHUTDOWN_EVENT = 6
        }

        /// <summary>
        /// Read from appSettings on first use. A missing or whitespace-only value falls back to the
        /// default; any other value is trimmed, so " WfHost " becomes "WfHost".
        /// </summary>
        private static readonly Lazy<string> Sm_serviceName = new Lazy<string>(() => GetAppSettingOrDefault("WORKFLOW_HOSTING_SERVICE_SYSTEM_NAME", "RentaRel_WorkflowHost"));
        private static readonly Lazy<string> Sm_serviceDisplayName = new Lazy<string>(() => GetAppSettingOrDefault("WORKFLOW_HOSTING_SERVICE_DISPLAY_NAME", "RentaRel Workflow Host"));

        // workflow runtime environment create for appropriate application service handled in current service hosting process.
        private static RentaRel.BusinessPlatform.Workflow.Host.Runtime.WorkflowRuntimeEnvironment Sm_serviceRuntimeEnvironment;

        /// <summary>
        /// Kept in a static field so the delegate stays reachable while Windows holds it as a
        /// callback; a collected delegate would fault when a console event arrives.
        /// </summary>
        private static EventHandler Sm_handler;

        [DllImport("Kernel32", EntryPoint = "SetConsoleCtrlHandler")]
        private static extern bool SetConsoleCtrlHandler(EventHandler handler, bool add);

        private static int Main(string[] args)
        {
            try
            {
                // The configurator stays alive for the whole host run and is disposed only after
                // Run returns.
                using (var moConfigurator = new EnvironmentConfigurator())
                {
                    // Registered before the host is built, so exceptions that escape anywhere in
                    // the process while the host runs are still logged.
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                    // Run blocks until the service or console host ends, and its Topshelf exit
                    // code becomes the process exit code.
                    return (int)HostFactory.New(c =>
                    {
                        c.SetServiceName(Sm_serviceName.Value);
                        c.SetDisplayName(Sm_serviceDisplayName.Value);
                        c.SetDescription("RentaRel Business Platform™ Workflow hosting service.");

                        c.DependsOnEventLog();

                        c.RunAsLocalSystem();

                        // Topshelf runs BeforeStarting ahead of WhenStarted and BeforeStopping
                        // ahead of WhenStopped; the instance from SetupEnvironment is the one
                        // WhenStarted and WhenStopped receive.
                        c.Service<RentaRel.BusinessPlatform.Workflow.Host.Runtime.WorkflowRuntimeEnvironment>(sc =>
                        {
                            sc.ConstructUsing(SetupEnvironment);

                            sc.BeforeStartingService(BeforeStarting);
                            sc.BeforeStoppingService(BeforeStopping);

                            sc.WhenStarted(WhenStarted);
                            sc.WhenStopped(WhenStopped);
                        });
                    }).Run();
                }
            }
            catch (Exception ex)
            {
                // A failure escaping host setup counts as terminating, so the node status is set
                // to error before the exception is rethrown.
                LogException(ex, true);
                throw;
            }
        }

        /// <summary>
        /// Sets up environment that can be recognized by appropriate condition for service runtime name.
        /// </summary>
        /// <param name="settings">settings of service.</param>
        /// <returns>configured workflow infrastructure runtime environment</returns>
        static RentaRel.BusinessPlatform.Workflow.Host.Runtime.WorkflowRuntimeEnvironment SetupEnvironment(HostSettings settings)
        {
            // The assignment also stores the instance for Handler, which stops it on console close
            // without a Topshelf callback.
            return Sm_serviceRuntimeEnvironment = new RentaRel.BusinessPlatform.Workflow.Host.Runtime.WorkflowRuntimeEnvironment();
        }

        public static void AfterInstall(InstallHostSettings setings)
        {
            // A null or empty instance name is left out, so the message ends with the account;
            // otherwise ", instance: X" is appended.
            Logger.LogInfo("ServiceEvents", "{0} installed (start mode: {1}, account: {2}{3})",
               null, setings.Name, setings.StartMode, setings.Credentials.Account, String.IsNullOrEmpty(setings.InstanceName) ? String.Empty : ", instance: " + setings.InstanceName);
            Logger.Flush();
        }

        public static void AfterUninstall()
        {
            Logger.LogInfo("ServiceEvents", "{0} uninstalled.", null, Sm_serviceName.Value);
            Logger.Flush();
        }

        /// <summary>
        /// The 60-second request gives the service control manager extra time for file cleanup,
        /// licensing and configuration before it treats the start as hung.
        /// </summary>
        static void BeforeStarting(HostStartContext context)
        {
            context.RequestAdditionalTime(TimeSpan.FromSeconds(60));

            // Cleanup and the license check both happen before any configuration is loaded.
            ClearDynamicCode();
            CheckLicense();

            // The same "Service" element type string selects the application configuration and
            // services here, and the components later in WhenStarted.
            var environmentType = PlatformElementType.Service.ToString();

            ApplicationConfigurator.Initialize().Configure(environmentType);

            ApplicationServicesManager.Configure(environmentType);

            // Start continues only if diagnostics pass; otherwise the configuration is cleaned up
            // and Topshelf is told to abort the start.
            if (CheckDiagnosedOk())
            {
                return;
            }

            Logger.LogFatal(WorkflowHost.NiePowiodloSieSprawdzaniePoprawnosciKonfiguracjiAplikacji);
            ApplicationConfigurator.CleanUp();
            context.CancelStart();
        }

        private static bool CheckDiagnosedOk()
        {
            // InitAndSet runs the diagnostics, and IsDiagnosedOk is read only afterwards.
            var oDiagnosticsInitializer = new DiagnosticsInitializer();
            oDiagnosticsInitializer.InitAndSet();

            return oDiagnosticsInitializer.IsDiagnosedOk;
        }

        static void BeforeStopping(HostStopContext context)
        {
            // Marks the node as stopping before WhenStopped tears anything down.
            context.RequestAdditionalTime(TimeSpan.FromSeconds(60));

            CommonNodeEnvSetup.SetStatusStopping(EnvNode.Default, true);
        }

        static bool WhenStarted(RentaRel.BusinessPlatform.Workflow.Host.Runtime.WorkflowRuntimeEnvironment serviceRuntimeEnvironment, HostControl context)
        {
            try
            {
                // Components are initialized before the node is marked OK and before the runtime
                // environment starts.
                ApplicationComponentManager.InitializeComponents(PlatformElementType.Service.ToString());

                CommonNodeEnvSetup.SetStatusOk(EnvNode.Default, false);

                Logger.LogInfo("ServiceEvents", "{0} started. Worker: {1}-{2}",
                    null, Sm_serviceName.Value, RentaRel.Framework.Environment.Environment.PhysicalMachineName, RentaRel.Framework.Environment.Environment.CurrentProcessId);

                Logger.SwitchDynamicConfiguration(true);

                serviceRuntimeEnvironment.StartEnvironment();

                // Installed only after a successful start, so Handler never runs against an
                // environment that has not started.
                SetConsoleCtrlHandler(context);

                // Returning true tells Topshelf the service started.
                return true;
            }
            catch (Exception ex)
            {
                // Partial startup is undone through WhenStopped. Its own errors are swallowed so
                // that the original exception is the one logged and rethrown.
                try
                {
                    WhenStopped(serviceRuntimeEnvironment);
                }
                catch { }

                LogException(ex, true);
                throw;
            }
        }

        static void WhenStopped(RentaRel.BusinessPlatform.Workflow.Host.Runtime.WorkflowRuntimeEnvironment serviceRuntimeEnvironment)
        {
            try
            {
                serviceRuntimeEnvironment.StopEnvironment();

                // Cleared only when StopEnvironment succeeds.
                Sm_serviceRuntimeEnvironment = null;
            }
            catch (Exception ex)
            {
                LogException(ex, true);
                throw;
            }
            finally
            {
                // Teardown runs even when stopping the environment failed; an exception thrown
                // here replaces any exception already leaving the try block.
                try
                {
                    ApplicationComponentManager.TearDownComponents();
                    ApplicationConfigurator.CleanUp();

                    CommonNodeEnvSetup.SetStatusStopped(EnvNode.Default, true);

                    Logger.LogInfo("ServiceEvents", "{0} stopped. Worker: {1}-{2}",
                        null, Sm_serviceName.Value, RentaRel.Framework.Environment.Environment.PhysicalMachineName, RentaRel.Framework.Environment.Environment.CurrentProcessId);
                    Logger.Flush();
                }
                catch (Exception ex)
                {
                    LogException(ex, true);
                    throw;
                }
            }
        }

        static void ClearDynamicCode()
        {
            // Files under DynamicCode in the application folder are removed on every start. Only
            // top-level files are deleted, and subfolders are left alone.
            var dynamicCodeDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DynamicCode");

            if (!Directory.Exists(dynamicCodeDirectory))
                return;

            foreach (var file in Directory.GetFiles(dynamicCodeDirectory))
            {
                int count = 0;
                // Each file gets up to 10 failed attempts, 1 second apart. The count rises only on
                // failure, so a locked file costs about 10 seconds before the loop gives up.
                while (File.Exists(file) && count < 10)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("Error number {0} while deleting file '{1}'.", ex, ++count, file);
                        Thread.Sleep(1000);
                    }
                }
                // A file that still exists is only logged, and the start goes on.
                if (File.Exists(file))
                {
                    Logger.LogError("Error clearing DynamicCode directory. Try to clear it manually and start service again.");
                }
            }
        }

        static void CheckLicense()
        {
            new ArchitektLicense(ArchitektComponents.ServiceHost).EnsureCanStart();
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            LogException((Exception)e.ExceptionObject, e.IsTerminating);
        }

        static string GetAppSettingOrDefault(string key, string defaultValue)
        {
            var value = ConfigurationManager.AppSettings[key];
            if (!string.IsNullOrWhiteSpace(value)) return value.Trim();

            return defaultValue;
        }

        /// <summary>
        /// Terminating failures set the node status to error and are logged as fatal; others are
        /// logged as errors. The log is flushed in both cases so entries survive a process exit.
        /// </summary>
        private static void LogException(Exception exception, bool isTerminating)
        {
            if (isTerminating)
            {
                CommonNodeEnvSetup.SetStatusError(EnvNode.Default, true, exception.Message);
                Logger.LogFatal(String.Format(WorkflowHost.WystapilNieobsluzonyWyjatek0, exception.Message), exception);
            }
            else
                Logger.LogError(String.Format(WorkflowHost.WystapilNieobsluzonyWyjatek0, exception.Message), exception);

            Logger.Flush();
        }

        static void SetConsoleCtrlHandler(HostControl context)
        {
            // When Topshelf runs under the service control manager, no console handler is
            // installed.
            if (context is ConsoleRunHost)
            {
                Sm_handler += new EventHandler(Handler);
                SetConsoleCtrlHandler(Sm_handler, true);
            }
        }

        static bool Handler(CtrlType sig)
        {
            // Only the console window closing stops the environment and exits with code 0. For
            // other signals, returning false lets the next handler process them.
            if (sig == CtrlType.CTRL_CLOSE_EVENT)
            {
                WhenStopped(Sm_serviceRuntimeEnvironment);
                System.Environment.Exit(0);
                return true;
            }

            return false;
        }
    }
}
