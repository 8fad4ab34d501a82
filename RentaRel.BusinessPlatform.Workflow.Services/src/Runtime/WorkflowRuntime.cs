/*
 * Runs workflow instances on a scheduler. StartWorkflow and ContinueWorkflow wrap the work in an
 * action that loads the instance by id, runs it under data, logging and user scopes, and unloads
 * it afterwards. The concurrent dictionary of loaded instances is shared by the load and unload
 * steps, LoadedInstances, AbortWorkflow and StopRuntime, and a task only gets an instance after
 * taking its lock. Exceptions from the work raise either HandledException or UnhandledException.
 * Services added through AddService are looked up by type through GetService.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Hosting;
using RentaRel.BusinessPlatform.Workflow.Activation;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics.Targets;
using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.WorkflowStateMachine;

namespace RentaRel.BusinessPlatform.Workflow.Services.Runtime
{
    internal sealed class WorkflowRuntime : IWorkflowRuntime, IServiceProvider, IDisposable
    {
        private readonly IWorkflowScheduler m_workflowScheduler;
        /// <summary>
        /// Keyed by the type argument given to AddService, not by the runtime type of the service
        /// object.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> m_services = new ConcurrentDictionary<Type, object>();
        /// <summary>
        /// Holds instances that a scheduled task has loaded and not yet unloaded; entries are added
        /// and removed per task.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, WorkflowInstance> m_loadedInstances;

        public WorkflowRuntime(IWorkflowScheduler a_workflowScheduler, IDiagnosticService a_diagnosticService)
        {
            m_workflowScheduler = a_workflowScheduler;
            // The scheduler is also exposed as a service, so
            // GetService(typeof(IWorkflowScheduler)) returns the same object the runtime schedules
            // on.
            AddService<IWorkflowScheduler>(a_workflowScheduler);

            m_loadedInstances = new ConcurrentDictionary<Guid, WorkflowInstance>();

            // The target receives this runtime, so diagnostics can read its state and loaded
            // instances.
            var diagnosticTarget = new WorkflowRuntimeTarget(this);
            a_diagnosticService.RegisterTarget("WorkflowRuntime", diagnosticTarget);

            // A new id is generated for each runtime object, so it differs between runs.
            Id = Guid.NewGuid();
        }

        #region Workflow Instance Member
        private WorkflowInstance LoadWorkflow(Guid a_instanceId)
        {
            WorkflowInstance instance;
            do
            {
                // Reuses a present instance only when its lock can be taken.
                if (m_loadedInstances.TryGetValue(a_instanceId, out instance) && instance.AquireLock())
                {
                    return instance;
                }

                // A fresh instance with its own invoker is built on each pass. It is kept only if
                // TryAdd stores it and its lock is then taken. While another task holds an
                // instance already stored under this id, TryAdd fails and the loop retries until
                // that task unloads it.
                var invoker = ObjectBuilder.GetInstance<IWorkflowInvoker>("wsm");
                instance = new WorkflowInstance(invoker, a_instanceId, DateTime.UtcNow);

            } while (!m_loadedInstances.TryAdd(a_instanceId, instance) || !instance.AquireLock());

            // Raised only after the lock is held, so subscribers see the instance owned by this
            // caller.
            OnWorkflowLoaded(new WorkflowInstanceEventArgs(a_instanceId));
            return instance;
        }

        private void UnloadWorkflow(Guid a_instanceId)
        {
            WorkflowInstance instance;
            // Removal happens only when ReleaseLock returns true. The key-value overload of Remove
            // deletes the entry only if it still maps to this same instance object.
            if (m_loadedInstances.TryGetValue(a_instanceId, out instance) && instance.ReleaseLock())
            {
                ((ICollection<KeyValuePair<Guid, WorkflowInstance>>)m_loadedInstances).Remove(new KeyValuePair<Guid, WorkflowInstance>(a_instanceId, instance));
                OnWorkflowUnloaded(new WorkflowInstanceEventArgs(a_instanceId));
            }
        }

        private void RuntimeService_UnhandledException(object sender, WorkflowInstanceExceptionEventArgs e)
        {
            OnUnhandledException(e);
        }

        /// <summary>
        /// Builds the action handed to the scheduler. Nothing is loaded until the scheduler invokes
        /// it.
        /// </summary>
        private Action CreateTaskForWorkflowInstance(Guid a_instanceId, string a_userId, Action<WorkflowInstance> a_actionOnInstance)
        {
            return () =>
            {
                // The data context scope is opened first and closed last, so it also covers the
                // unload in the finally block.
                using (SimpleDataContextManager.CreateScoped())
                {
                    using (WorkflowLoggingContext.CreateOrAttach(a_instanceId))
                    {
                        var loaded = false;
                        try
                        {
                            var instance = LoadWorkflow(a_instanceId);
                            loaded = true;

                            // The user context wraps only the caller's action, not the load or
                            // unload.
                            using (new WorkflowUserContext(a_userId))
                            {
                                a_actionOnInstance.Invoke(instance);
                            }
                        }
                        catch (WorkflowExceptionHandledException exception)
                        {
                            // Exceptions of this type are reported as handled. All others fall
                            // through to the unhandled event below, and neither kind propagates to
                            // the scheduler.
                            OnHandledException(new WorkflowInstanceExceptionEventArgs(a_instanceId, exception));
                        }
                        catch (Exception exception)
                        {
                            OnUnhandledException(new WorkflowInstanceExceptionEventArgs(a_instanceId, exception));
                        }
                        finally
                        {
                            // Unloads only when loading succeeded, so the release matches a lock
                            // taken by this call.
                            if (loaded)
                            {
                                UnloadWorkflow(a_instanceId);
                            }
                        }
                    }
                }
            };
        }
        #endregion

        #region IWorkflowRuntime Members

        public Guid Id { get; private set; }

        public WorkflowRuntimeState State { get; private set; }

        public IEnumerable<IWorkflowInstanceInfo> LoadedInstances
        {
            // Exposes the live dictionary values, so the result reflects loads and unloads that
            // happen while it is enumerated.
            get { return m_loadedInstances.Values; }
        }

        /// <summary>
        /// Add a new service to the runtime
        /// </summary>
        /// <typeparam name="TServiceType">The service type</typeparam>
        /// <param name="a_service">The service instance</param>
        public void AddService<TServiceType>(object a_service)
        {
            // Only the first registration for a type is stored. A later call with the same type is
            // ignored and its service is neither attached nor subscribed.
            if (m_services.TryAdd(typeof(TServiceType), a_service))
            {
                // Runtime services are attached to this runtime, and their unhandled exceptions
                // are re-raised through this runtime's UnhandledException event.
                var service = a_service as WorkflowRuntimeService;
                if (service != null)
                {
                    service.Attach(this);
                    service.UnhandledException += RuntimeService_UnhandledException;
                }
            }
        }

        public object GetService(Type a_serviceType)
        {
            object service;
            // Unregistered types yield null rather than an exception.
            if (!m_services.TryGetValue(a_serviceType, out service))
            {
                return null;
            }

            return service;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Start the workflow runtime
        /// </summary>
        public void StartRuntime()
        {
            State = WorkflowRuntimeState.Started;
            OnStarted(EventArgs.Empty);
        }

        /// <summary>
        /// Stop the workflow runtime
        /// </summary>
        public void StopRuntime()
        {
            // State goes from Stopping to Stopped. Work scheduled meanwhile is not blocked by
            // anything in this method.
            State = WorkflowRuntimeState.Stopping;

            // With nothing loaded, the runtime stops at once without the 30-second wait.
            if (LoadedInstances.Any())
            {
                // Give running instances some time to finish up
                Thread.Sleep(TimeSpan.FromSeconds(30));

                // Run through all the rest calling abort
                foreach (var instance in LoadedInstances)
                {
                    // Only requests an abort and returns without waiting for the instance to
                    // unload.
                    AbortWorkflow(instance.InstanceId);
                }
            }

            State = WorkflowRuntimeState.Stopped;
            OnStopped(EventArgs.Empty);
        }
        #endregion

        public event EventHandler<EventArgs> Started;
        private void OnStarted(EventArgs e)
        {
            Started?.Invoke(this, e);
        }

        public event EventHandler<EventArgs> Stopped;
        private void OnStopped(EventArgs e)
        {
            Stopped?.Invoke(this, e);
        }

        public event EventHandler<WorkflowInstanceEventArgs> WorkflowLoaded;
        private void OnWorkflowLoaded(WorkflowInstanceEventArgs e)
        {
            WorkflowLoaded?.Invoke(this, e);
        }

        public event EventHandler<WorkflowInstanceEventArgs> WorkflowUnloaded;
        private void OnWorkflowUnloaded(WorkflowInstanceEventArgs e)
        {
            WorkflowUnloaded?.Invoke(this, e);
        }

        public event EventHandler<WorkflowInstanceExceptionEventArgs> UnhandledException;
        private void OnUnhandledException(WorkflowInstanceExceptionEventArgs e)
        {
            UnhandledException?.Invoke(this, e);
        }

        public event EventHandler<WorkflowInstanceExceptionEventArgs> HandledException;
        private void OnHandledException(WorkflowInstanceExceptionEventArgs e)
        {
            HandledException?.Invoke(this, e);
        }

        /// <summary>
        /// Returns as soon as the action is scheduled. Failures surface through the exception
        /// callback and events, not to this caller.
        /// </summary>
        public void StartWorkflow(WorkflowActivationParameters a_activationParameters, Func<Exception, bool> a_onExceptionCallback)
        {
            var action = CreateTaskForWorkflowInstance(a_activationParameters.InstanceId, a_activationParameters.UserId, instance =>
            {
                // The last callback lets the instance report exceptions it handled itself as
                // HandledException events for this id.
                instance.Start(a_activationParameters, a_onExceptionCallback, ex => OnHandledException(new WorkflowInstanceExceptionEventArgs(a_activationParameters.InstanceId, ex)));
            });

            // The instance id is passed along with the action when scheduling.
            m_workflowScheduler.Schedule(action, a_activationParameters.InstanceId);
        }

        public void ContinueWorkflow(Guid a_instanceId, ITrigger a_trigger, string a_userId, Action<IStateRepresentation> a_onSuccessCallback, Func<Exception, bool> a_onExceptionCallback)
        {
            var action = CreateTaskForWorkflowInstance(a_instanceId, a_userId, instance =>
            {
                // The success callback receives the resulting state representation. Exceptions go
                // to the caller's callback and, through the final delegate, to HandledException.
                instance.Continue(a_trigger, a_onSuccessCallback, a_onExceptionCallback, ex => OnHandledException(new WorkflowInstanceExceptionEventArgs(a_instanceId, ex)));
            });

            m_workflowScheduler.Schedule(action, a_instanceId);
        }

        /// <summary>
        /// Does nothing for an instance that is not loaded or has no state machine yet.
        /// </summary>
        public void AbortWorkflow(Guid a_instanceId)
        {
            WorkflowInstance instance;
            if (!m_loadedInstances.TryGetValue(a_instanceId, out instance))
            {
                return;
            }

            if (instance.StateMachine == null)
            {
                return;
            }

            // The abort is requested on the state machine, and the instance stays loaded until its
            // running task unloads it.
            instance.StateMachine.RequestAbort();
        }
    }
}
