/*
 * Turns a command value into install, uninstall, start, stop or console-run actions for one
 * Windows service of type TService. The constructor reads the service and display names from
 * ServiceManagerSettings, then builds a table from commands to handler methods, which RunCommand
 * looks up and invokes. Each handler first asks IsServiceInstalled, which probes the Service
 * Control Manager through a ServiceController, and reports outcomes on the console instead of
 * returning them. Start and stop poll for the new state through WaitForStatusChange. The handlers
 * are virtual, so a subclass can replace any of them without touching the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.ServiceProcess;
using IService=RentaRel.Framework.Environment.IService;

namespace RentaRel.Framework.Environment
{
    /// <summary>
    /// Service management and command line handler class.
    /// </summary>
    public class ServiceManager<TService> where TService : ServiceBase, IService, new()
    {
        /// <summary>
        /// Name and display name come from ServiceManagerSettings before any command runs.
        /// </summary>
        public ServiceManager()
        {
            this.SetServiceName();
            // The table holds delegates bound to this instance, so when a subclass overrides a
            // handler, the override is the one invoked.
            this.InitializeCommands();
        }

        #region Properties

        /// <summary>
        /// Used as the key for every ServiceController and installer, and as the prefix of the
        /// install log file name.
        /// </summary>
        protected string ServiceName { get; set; }
        /// <summary>
        /// Read only by InstallService, which registers it as the display name of the service.
        /// </summary>
        protected string DisplayName { get; set; }

        #endregion

        #region Service Management

        /// <summary>
        /// Reading Status throws when no service with this name exists, and that is taken as not
        /// installed.
        /// </summary>
        public virtual bool IsServiceInstalled()
        {
            using (ServiceController controller = new ServiceController(this.ServiceName)) {
                try {
                    // The discarded read exists only to force a query to the Service Control
                    // Manager.
                    _ = controller.Status;
                    return true;
                }
                catch (InvalidOperationException) {
                    // Both catch clauses return false, so any failure while querying, not only a
                    // missing service, counts as not installed.
                    return false;
                }
                catch (Exception) {
                    return false;
                }
            }
        }

        public bool IsServiceRunning()
        {
            using (ServiceController controller = new ServiceController(this.ServiceName)) {
                // The installed check runs before Status is read, because Status throws for an
                // unknown service name.
                if (!this.IsServiceInstalled())
                    return false;

                return controller.Status == ServiceControllerStatus.Running;
            }
        }

        #endregion

        #region Command Handling

        /// <summary>
        /// Filled once in the constructor; ServiceManagerCommand.Unknown has no entry, so
        /// RunCommand does nothing for it.
        /// </summary>
        private Dictionary<ServiceManagerCommand, Action> m_commands;

        /// <summary>
        /// Unknown commands are ignored silently.
        /// </summary>
        public void RunCommand(ServiceManagerCommand a_command)
        {
            if (m_commands.ContainsKey(a_command))
                this.m_commands[a_command]();
        }

        protected virtual void InstallService()
        {
            if (this.IsServiceInstalled()) {
                Console.WriteLine("Unable to install. Service {0} is already installed.", this.ServiceName);
                return;
            }

            try {
                // The same dictionary is passed to Install, Commit and Rollback, so Rollback can
                // undo what Install recorded in it.
                IDictionary state = new Hashtable();
                // The service is registered to run as LocalSystem.
                var proces = new ServiceProcessInstaller() { Account = ServiceAccount.LocalSystem };
                // Stays null when the main module or its file name cannot be read, which leads to
                // the InstallException below.
                InstallContext context = null;
                using (Process currentProcess = Process.GetCurrentProcess())
                    if (currentProcess.MainModule != null) {
                        string path = currentProcess.MainModule.FileName;
                        if (!String.IsNullOrEmpty(path)) {
                            FileInfo information = new FileInfo(path);
                            // For a service named Foo this gives the log file name FooInstall.log.
                            var log = String.Format("{0}Install.log", this.ServiceName);
                            var parameter = String.Format("/assemblypath={0}", information.FullName);
                            // The installer uses /assemblypath to know which executable to
                            // register, which here is the running process.
                            context = new InstallContext(log, new string[] {parameter});
                        }
                    }
                if (context == null)
                    throw new InstallException("Unable to get process info");

                // Setting Parent to the process installer applies its LocalSystem account, and the
                // Manual start type means the service is started by -start or by the Service
                // Control Manager, not at boot.
                ServiceInstaller installer = new ServiceInstaller {
                    Context = context,
                    Parent = proces,
                    ServiceName = this.ServiceName,
                    DisplayName = this.DisplayName,
                    StartType = ServiceStartMode.Manual,
                };

                // A failed Install or Commit is rolled back so that no partial registration
                // remains.
                try {
                    installer.Install(state);
                    // Commit runs only after Install returned without throwing.
                    installer.Commit(state);
                }
                catch (Exception ex) {
                    installer.Rollback(state);
                    Console.WriteLine("Error occured while installing service {0}.", this.ServiceName);
                    Console.WriteLine(ex);
                    return;
                }
            }
            catch (Exception ex) {
                // The outer catch handles failures before installation begins, such as the missing
                // install context, with the same message.
                Console.WriteLine("Error occured while installing service {0}.", this.ServiceName);
                Console.WriteLine(ex);
                return;
            }
            
            // Reached only when nothing threw, since every failure path returns early.
            Console.WriteLine("Service {0} installed succesfully.", this.ServiceName);
        }

        protected virtual void StartServiceInConsole()
        {
            Console.WriteLine("Running in console mode.");
            Trace.Listeners.Add(new TextWriterTraceListener(Console.Out));
            // Runs the service's own start and stop logic in this process, with trace output sent
            // to the console, until a key is read.
            IService service = new TService();
            // This is the IService method on the service object, not this class's StartService.
            service.StartService();
            Console.WriteLine("Press enter");
            // Console.Read blocks until input is available, which on a line-buffered console
            // happens when Enter is pressed.
            Console.Read();
            service.StopService();
        }

        protected virtual void StartService()
        {
            if (!this.IsServiceInstalled()) {
                Console.WriteLine("Unable to start. Service {0} was not installed.", this.ServiceName);
                return;
            }
            using (ServiceController controller = new ServiceController(this.ServiceName)) {
                // Only a stopped service is started; any other state returns without a message.
                if (controller.Status != ServiceControllerStatus.Stopped)
                    return;
                try {
                    // Start only sends the request; the wait then polls until the service is
                    // Running or throws after about 30 seconds.
                    controller.Start();
                    WaitForStatusChange(controller, ServiceControllerStatus.Running);
                }
                catch (InvalidOperationException ex) {
                    Console.WriteLine("Error occured while starting service {0}.", this.ServiceName);
                    Console.WriteLine(ex);
                    return;
                }
            }
            Console.WriteLine("Service {0} started succesfully.", ServiceName);
        }

        protected virtual void StopService()
        {
            if (!this.IsServiceInstalled()) {
                Console.WriteLine("Unable to stop. Service {0} was not installed.", this.ServiceName);
                return;
            }
            using (ServiceController controller = new ServiceController(this.ServiceName)) {
                // Only a running service is stopped; other states return without a message.
                if (controller.Status != ServiceControllerStatus.Running)
                    return;
                // Exceptions from Stop or from the wait are not caught here and reach the caller
                // of RunCommand.
                controller.Stop();
                WaitForStatusChange(controller, ServiceControllerStatus.Stopped);
            }
            Console.WriteLine("Service {0} stoped succesfully.", ServiceName);
        }

        protected virtual void UninstallService()
        {
            if (!this.IsServiceInstalled()) {
                Console.WriteLine("Unable to uninstall. Service {0} was not installed.", this.ServiceName);
                return;
            }

            // Uninstall needs only the service name; it does not need the executable path.
            InstallContext context = new InstallContext(String.Format("{0}Install.log", this.ServiceName), null);
            // Unlike installation, no process installer or account is attached; the name and
            // context are enough for removal.
            ServiceInstaller installer = new ServiceInstaller { ServiceName = this.ServiceName, Context = context };

            try {
                // A failure is reported on the console and the success message below is skipped.
                installer.Uninstall(null);
            }
            catch (Exception ex) {
                Console.WriteLine("Error occured while uninstalling service {0}.", this.ServiceName);
                Console.WriteLine(ex);
                return;
            }

            Console.WriteLine("Service {0} uninstalled succesfully.", this.ServiceName);
        }

        private void SetServiceName()
        {
            // The two names are assigned once here, so both properties stay unchanged for the life
            // of this manager.
            var manager = ServiceManagerSettings.GetSettings();
            this.ServiceName = manager.ServiceName;
            this.DisplayName = manager.ServiceDisplayName;
        }

        private void InitializeCommands()
        {
            // Each known command maps to exactly one handler.
            m_commands = new Dictionary<ServiceManagerCommand, Action>
            {
                { ServiceManagerCommand.Install, InstallService },
                { ServiceManagerCommand.UnInstall, UninstallService },
                { ServiceManagerCommand.Start, StartService },
                { ServiceManagerCommand.Stop, StopService },
                { ServiceManagerCommand.Application, StartServiceInConsole },
            };
        }

        private static void WaitForStatusChange(ServiceController a_serviceController, ServiceControllerStatus a_newStatus)
        {
            // Polls once a second for at most 30 seconds, then throws if the target status was not
            // reached.
            for (int i = 0; a_serviceController.Status != a_newStatus && i < 30; i++)
            {
                Thread.Sleep(1000);
                // ServiceController caches Status, so Refresh is needed for the next loop test to
                // see the current state.
                a_serviceController.Refresh();
            }

            // The loop also ends once 30 sleeps have passed, so the status is checked again to
            // tell success from timeout.
            if (a_serviceController.Status != a_newStatus)
                throw new Exception("Failed to change status of service. New status: " + a_newStatus.ToString());
        }

        #endregion
    }
}
