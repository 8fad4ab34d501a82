/*
 * Writes debug, warning and error log entries for one workflow instance by attaching handlers to
 * the events of a state machine. The caller builds the subscriber with the instance id and then
 * calls Subscribe once per machine. Each handler writes a resource message with the stored
 * instance id, so all entries from one machine can be traced to one instance.
 */
using RentaRel.Framework.Log;
using RentaRel.WorkflowStateMachine;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using Guid = System.Guid;

namespace RentaRel.BusinessPlatform.Workflow.Services.StateMachine
{
    /// <summary>
    /// The events to handle are chosen from the log levels enabled for the "Workflow" component,
    /// and they are only checked inside Subscribe.
    /// </summary>
    class DiagnosticLogSubscriber : IEventSubscriber
    {
        #region Variables

        private const string LogComponent = "Workflow";

        #endregion
        #region Properties

        public Guid InstanceId { get; private set; }

        #endregion
        #region Constructors

        /// <summary>
        /// The workflow argument is not used here; only the instance id is kept for log messages.
        /// </summary>
        public DiagnosticLogSubscriber(IWorkflow a_workflow, Guid a_instanceId)
        {
            this.InstanceId = a_instanceId;
        }

        #endregion
        #region Functions

        /// <summary>
        /// Each level check runs once, when this is called, so a level turned on later has no
        /// effect on a machine that is already subscribed; call Subscribe again or re-create the
        /// machine to pick it up.
        /// </summary>
        public void Subscribe(IStateMachine a_machine)
        {
            if (Logger.Current.IsLogging(LogLevel.Debug, LogComponent))
            {
                a_machine.BeforeStart += (s, e) => Logger.LogDebug(LogComponent, WorkflowServices.Proces0ZostalUruchomiony, null, this.InstanceId);
                a_machine.StateChanged += (s, e) =>
                {
                    // Only the Idle, Completed and ManuallyTerminated statuses are logged; any
                    // other status passes through without an entry.
                    if (e.CurrentState.CurrentStatus == ExecutionStatus.Idle)
                        Logger.LogDebug(LogComponent, WorkflowServices.Proces0PrzeszedlWStanIdleNaOperacji1, null, this.InstanceId, e.CurrentState.CurrentOperation);
                    else if (e.CurrentState.CurrentStatus == ExecutionStatus.Completed)
                        Logger.LogDebug(LogComponent, WorkflowServices.WykonanieProcesu0ZostaloZakonczoneNaOperacji1, null, this.InstanceId, e.CurrentState.CurrentOperation);
                    else if (e.CurrentState.CurrentStatus == ExecutionStatus.ManuallyTerminated)
                        Logger.LogDebug(LogComponent, WorkflowServices.Proces0ZostalRecznieZatrzynanyNaOperacji1, null, this.InstanceId, e.CurrentState.CurrentOperation);
                    
                };
                a_machine.AfterCompleted += (s, e) => Logger.LogDebug(LogComponent, WorkflowServices.Proces0ZostalZakonczony, null, this.InstanceId);
                // The arguments go in the order instance id, current operation, trigger name,
                // which has to match the placeholders of the resource format string.
                a_machine.AfterOperationClean += (s, e) => Logger.LogDebug(LogComponent, WorkflowServices.Proces0ZostalWzbudzonyNaOperacji1Wyzwalacz2, null, this.InstanceId, e.CurrentState.CurrentOperation, e.Trigger.Name);
            }
            if (Logger.Current.IsLogging(LogLevel.Warning, LogComponent))
            {
                // This event also fires for operations without an error, so only those carrying an
                // exception are logged, as handled errors.
                a_machine.AfterOperation += (s, e) =>
                {
                    if (e.Exception != null)
                        Logger.LogWarning(LogComponent, WorkflowServices.PodczasWykonywaniaOperacji0NaProcesieOId1WystapilObsluzonyBlad2, e.Exception,
                            e.CurrentState.CurrentOperation, this.InstanceId, e.Exception.Message);
                };
                // Aborted and stopped runs both pass along the exception from the event args,
                // which may or may not be set.
                a_machine.ExecutionAborted += (s, e) => Logger.LogWarning(LogComponent, WorkflowServices.WykonanieProcesuOId0ZostaloPrzerwane, e.Exception, this.InstanceId);
                a_machine.ExecutionStopped += (s, e) => Logger.LogWarning(LogComponent, WorkflowServices.WykonanieProcesuOId0ZostaloZatrzymane, e.Exception, this.InstanceId);
            }
            if (Logger.Current.IsLogging(LogLevel.Error, LogComponent))
            {
                // Unlike the warning case above, this passes the operation before the instance id,
                // matching its own resource string's placeholder order.
                a_machine.OperationException += (s, e) =>
                    Logger.LogError(LogComponent, WorkflowServices.PodczasWykonywaniaOperacji0NaProcesieOId1WystapilNieobsluzonyBlad2, e.Exception,
                        e.CurrentState.CurrentOperation, this.InstanceId, e.Exception.Message);
            }
        }

        #endregion
    }
}
