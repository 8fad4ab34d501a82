/*
 * Starts and stops the workflow runtime. On start it resolves the diagnostic service and the
 * runtime from ObjectBuilder and registers them as the instances behind their interfaces. It then
 * registers the task message handlers, subscribes logging handlers to the runtime's events, and
 * starts diagnostics and devices before starting the runtime. StopEnvironment undoes these steps
 * and relies on StartEnvironment having run first, because it uses the diagnostic service without
 * a null check.
 */
namespace RentaRel.BusinessPlatform.Workflow.Host.Runtime
{
    using System;
    using RentaRel.BusinessPlatform.Workflow.Hosting;
    using RentaRel.BusinessPlatform.Workflow.Host.Resources.Lang;
    using RentaRel.BusinessPlatform.Workflow.Services.Activation.Handlers;
    using RentaRel.BusinessPlatform.Workflow.Services.Activation.Messages;
    using RentaRel.BusinessPlatform.Workflow.Services.Activities.Handlers;
    using RentaRel.BusinessPlatform.Workflow.Services.Activities.Messages;
    using RentaRel.BusinessPlatform.Workflow.Services.Configuration;
    using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
    using RentaRel.BusinessPlatform.Workflow.Services.Operations.Handlers;
    using RentaRel.BusinessPlatform.Workflow.Services.Operations.Messages;
    using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
    using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
    using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
    using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
    using RentaRel.BusinessPlatform.Workflow.Services.Runtime;
    using RentaRel.Framework;
    using RentaRel.Framework.Log;

    public sealed class WorkflowRuntimeEnvironment
    {
        /// <summary>
        /// Set only by StartEnvironment; it stays null until then, which StopEnvironment checks
        /// for.
        /// </summary>
        public IWorkflowRuntime Runtime { get; private set; }

        /// <summary>
        /// Component name that every event handler below passes both to the IsLogging check and to
        /// the log call.
        /// </summary>
        private const string LogComponent = "Workflow";
        /// <summary>
        /// Kept so that StopEnvironment can stop the same instance that StartEnvironment started.
        /// </summary>
        private DiagnosticService m_diagnosticService;

        public void StartEnvironment()
        {
            if ( Logger.IsDebugEnabled() )
                Logger.LogDebug(WorkflowHost.UruchamianieKomponentuWorkflowRuntimeEnvironmentHost);

            // Any startup failure is logged as fatal and rethrown unchanged, so the caller still
            // sees the original exception. Registrations made before the failure are not undone.
            try
            {
                // Each instance is registered after it is resolved, so later requests for
                // IDiagnosticService or IWorkflowRuntime return these same objects.
                m_diagnosticService = ObjectBuilder.GetInstance<DiagnosticService>();
                ObjectBuilder.RegisterInstance<IDiagnosticService>(m_diagnosticService);
                Runtime = ObjectBuilder.GetInstance<WorkflowRuntime>();
                ObjectBuilder.RegisterInstance<IWorkflowRuntime>(Runtime);
                // Handlers are registered and events subscribed before StartRuntime, so everything
                // is in place before the runtime starts. Any Started event raised during
                // StartRuntime therefore reaches OnRuntimeStarted.
                PrepareActivityServices();
                PrepareRuntimeServices();
                Runtime.StartRuntime();
            }
            catch ( Exception ex )
            {
                Logger.LogFatal(WorkflowHost.BladPodczasStartowaniaSerwisuWorkflow, ex);
                throw;
            }
        }

        /// <summary>
        /// Attaches six runtime event handlers, then starts the default diagnostics and the devices
        /// of the resolved IEnvironment. StopEnvironment detaches these same six handlers.
        /// </summary>
        private void PrepareRuntimeServices()
        {
            Runtime.UnhandledException += OnUnhandledException;
            Runtime.HandledException += OnHandledException;
            Runtime.Started += OnRuntimeStarted;
            Runtime.Stopped += OnRuntimeStopped;
            Runtime.WorkflowLoaded += OnWorkflowLoaded;
            Runtime.WorkflowUnloaded += OnWorkflowUnloaded;
            
            // default diagnostics.
            m_diagnosticService.Start();

          
            // IEnvironment is resolved from ObjectBuilder here and again in StopEnvironment,
            // rather than being kept in a field.
            ObjectBuilder.GetInstance<IEnvironment>().StartDevices();
        }

        /// <summary>
        /// Registers twelve handlers as singletons, each keyed by the simple name of its message
        /// type. For example, the key "TimerExpiredMessage" resolves to TimerExpiredMessageHandler
        /// under ITaskMessageHandler.
        /// </summary>
        private void PrepareActivityServices()
        {
            ObjectBuilder.RegisterType<ITaskMessageHandler, StopWorkflowInstanceHandler>(typeof(StopWorkflowInstanceMessage).Name, Scope.Singleton);
            ObjectBuilder.RegisterType<ITaskMessageHandler, AbortWorkflowInstanceHandler>(typeof(AbortWorkflowInstanceMessage).Name, Scope.Singleton);
            ObjectBuilder.RegisterType<ITaskMessageHandler, DestroyWorkflowInstanceHandler>(typeof(DestroyWorkflowInstanceMessage).Name, Scope.Singleton);
            ObjectBuilder.RegisterType<ITaskMessageHandler, UserActionHandler>(typeof(WorkflowUserActionRequestMessage).Name, Scope.Singleton);
            ObjectBuilder.RegisterType<ITaskMessageHandler, WorkflowActivationRequestHandler>(typeof(WorkflowActivationRequestMessage).Name, Scope.Singleton);
            ObjectBuilder.RegisterType<ITaskMessageHandler, RestartWorkflowInstanceHandler>(typeof(RestartWorkflowInstanceMessage).Name, Scope.Singleton);            
            ObjectBuilder.RegisterType<ITaskMessageHandler, ResumeWorkflowInstanceHandler>(typeof(ResumeWorkflowInstanceMessage).Name, Scope.Singleton);            
            ObjectBuilder.RegisterType<ITaskMessageHandler, ResumeWorkflowInstanceAtHandler>(typeof(ResumeWorkflowInstanceAtMessage).Name, Scope.Singleton);            
            ObjectBuilder.RegisterType<ITaskMessageHandler, UpdateRestartWorkflowInstanceHandler>(typeof(UpdateRestartWorkflowInstanceMessage).Name, Scope.Singleton);            
            ObjectBuilder.RegisterType<ITaskMessageHandler, UpdateResumeWorkflowInstanceHandler>(typeof(UpdateResumeWorkflowInstanceMessage).Name, Scope.Singleton);            
            ObjectBuilder.RegisterType<ITaskMessageHandler, UpdateResumeWorkflowInstanceAtHandler>(typeof(UpdateResumeWorkflowInstanceAtMessage).Name, Scope.Singleton);            
            ObjectBuilder.RegisterType<ITaskMessageHandler, TimerExpiredMessageHandler>(typeof(TimerExpiredMessage).Name, Scope.Singleton);
        }

        /// <summary>
        /// Stops diagnostics first, then stops the runtime and detaches its handlers. It then
        /// disposes the scheduler service, if that service is IDisposable, before disposing the
        /// runtime itself, and stops devices last.
        /// </summary>
        public void StopEnvironment()
        {
            if ( Logger.IsDebugEnabled() )
                Logger.LogDebug(WorkflowHost.ZatrzymywanieKomponentuWorkflowRuntimeEnvironmentHost);

            // Throws NullReferenceException if StartEnvironment never assigned the diagnostic
            // service.
            m_diagnosticService.Stop();

            if ( Runtime != null )
            {
                // The runtime is stopped before the handlers are detached, so a Stopped event
                // raised here can still be logged.
                Runtime.StopRuntime();
                Runtime.UnhandledException -= OnUnhandledException;
                Runtime.HandledException -= OnHandledException;
                Runtime.Started -= OnRuntimeStarted;
                Runtime.Stopped -= OnRuntimeStopped;
                Runtime.WorkflowLoaded -= OnWorkflowLoaded;
                Runtime.WorkflowUnloaded -= OnWorkflowUnloaded;
                (Runtime.GetService(typeof(IWorkflowScheduler)) as IDisposable)?.Dispose();

                // Disposed only after the scheduler has been disposed and the handlers have been
                // detached.
                Runtime.Dispose();
            }
            
            // Runs even when Runtime is null, so devices are stopped whether or not the runtime
            // was created.
            ObjectBuilder.GetInstance<IEnvironment>().StopDevices();
        }

        /// <summary>
        /// The IsLogging check avoids resolving the configuration when Info is off. Each property
        /// read re-parses the section, and the two limits fill the message's format arguments after
        /// a newline.
        /// </summary>
        private static void OnRuntimeStarted(
            object sender,
            EventArgs eventArgs)
        {
            if ( Logger.Current.IsLogging(LogLevel.Info,LogComponent) )
            {
                var cfg = ObjectBuilder.GetInstance<IWorkflowRuntimeConfiguration>();
                Logger.LogInfo(LogComponent, WorkflowHost.RuntimeWorkflowZostalUruchomiony, null, Environment.NewLine, cfg.MaxWorkflows, cfg.MaxLoadedWorkflows);
            }
        }

        /// <summary>
        /// Logs the stop at Info level only, without any extra arguments.
        /// </summary>
        private static void OnRuntimeStopped(
            object sender,
            EventArgs eventArgs)
        {
            if ( Logger.Current.IsLogging(LogLevel.Info,LogComponent) )
                Logger.LogInfo(LogComponent, WorkflowHost.RuntimeWorkflowZostalZatrzymany);
        }

        #region " process watcher "

        
        /// <summary>
        /// Logs the unloaded instance's id at Debug level.
        /// </summary>
        private void OnWorkflowUnloaded(
            object sender,
            WorkflowInstanceEventArgs e)
        {
            if ( Logger.Current.IsLogging(LogLevel.Debug,LogComponent) )
                Logger.LogDebug(LogComponent, WorkflowHost.Proces0ZostalWyladowany, null, e.InstanceId);
        }

        /// <summary>
        /// Logs the loaded instance's id at Debug level.
        /// </summary>
        private void OnWorkflowLoaded(
            object sender,
            WorkflowInstanceEventArgs e)
        {
            if ( Logger.Current.IsLogging(LogLevel.Debug,LogComponent) )
                Logger.LogDebug(LogComponent, WorkflowHost.Proces0ZostalZaladowany, null, e.InstanceId);
        }

        #endregion

        #region " unhandled exceptions "

        /// <summary>
        /// Logs the full exception together with the instance id at Fatal level. The handler does
        /// nothing else with the instance.
        /// </summary>
        private static void OnUnhandledException(
            object sender,
            WorkflowInstanceExceptionEventArgs e)
        {
            if ( Logger.Current.IsLogging(LogLevel.Fatal,LogComponent) )
                Logger.LogFatal(LogComponent, WorkflowHost.WProcesie0WystapilWyjatekKtoryNieZostalObsluzonyWSerwisieWorkflow, e.Exception, e.InstanceId);
        }

        /// <summary>
        /// Passes only the exception's message as the log text, with null in the exception slot, so
        /// the stack trace is not logged at Warning level.
        /// </summary>
        private static void OnHandledException(
            object sender,
            WorkflowInstanceExceptionEventArgs e)
        {
            if ( Logger.Current.IsLogging(LogLevel.Warning,LogComponent) )
                Logger.LogWarning(LogComponent, e.Exception.Message, null, e.InstanceId);
        }

        #endregion
    }
}
