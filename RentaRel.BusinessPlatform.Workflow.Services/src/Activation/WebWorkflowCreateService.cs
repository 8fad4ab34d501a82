/*
 * Creates and starts a workflow through IWorkflowInvoker when the persister holds a status other
 * than Started. While the start runs, a StateMachineCreated subscription attaches a BeforeStart
 * handler to each created state machine. That handler calls UpdateStatus with only the instance
 * id. The subscription is removed in a finally block. Operation and aborted exceptions are
 * rethrown without touching the status. Other failures pass the exception to UpdateStatus and are
 * rethrown. A handled exception is only logged. The returned Lazy wraps the state captured from
 * Start, which is null when the start was skipped or ended in a handled exception.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using RentaRel.BusinessPlatform.Core;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
  using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
  using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
  using RentaRel.Framework.Log;
  using RentaRel.WorkflowStateMachine;
  using RentaRel.WorkflowStateMachine.Exceptions;

  /// <summary>
  /// Workflow create service using <see cref="IWorkflowInvoker"/>.
  /// </summary>
  internal sealed class WebWorkflowCreateService : IWorkflowCreateService
  {
    #region Constants

    /// <summary>
    /// Component name used both for the debug-level check and for the warning entry.
    /// </summary>
    private const string LogComponent = "Workflow";

    #endregion

    #region Fields

    private IWorkflowInvoker m_workflowInvoker;
    private readonly IWorkflowActivationRequestPersister m_workflowActivationRequestPersister;

    #endregion

    #region Constructors

    public WebWorkflowCreateService(IWorkflowInvoker a_workflowInvoker, IWorkflowActivationRequestPersister a_workflowActivationRequestPersister)
    {
      m_workflowInvoker = a_workflowInvoker;
      m_workflowActivationRequestPersister = a_workflowActivationRequestPersister;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Creates workflow instance.
    /// </summary>
    /// <param name="a_activationParameters">Workflow activation parameters.</param>
    /// <param name="a_message">NLB Task</param>
    public Lazy<IStateRepresentation> CreateWorkflow(
      WorkflowActivationParameters a_activationParameters, TaskMessage a_message)
    {
      if (a_activationParameters == null)
      {
        throw new ArgumentNullException("a_activationParameters");
      }

      // Stays null unless Start returns normally.
      IStateRepresentation stateRepresentation = null;
      try
      {
        var status = m_workflowActivationRequestPersister.GetStatus(a_activationParameters.InstanceId);

        if (status.HasValue && status.Value != WorkflowActivationStatus.Started)
        {
          try
          {
            // creates and starts workflow
            EventHandler<StateEventArgs> beforeStartHandler = (s, e) => 
              m_workflowActivationRequestPersister.UpdateStatus(a_activationParameters.InstanceId);

            // BeforeStart is attached only after the invoker creates the state machine, so the
            // status update is bound to that specific machine.
            EventHandler<StateMachineEventArgs> makeSureBeforeStartHandler = 
              (s, e) => e.StateMachine.BeforeStart += beforeStartHandler;

            m_workflowInvoker.StateMachineCreated += makeSureBeforeStartHandler;
            try
            {
              stateRepresentation = m_workflowInvoker.Start(a_activationParameters);
            }
            finally
            {
              // Workflow start may be executed in asynchronous mode:
              // ensure event is no longer handled.
              m_workflowInvoker.StateMachineCreated -= makeSureBeforeStartHandler;
            }
          }
          catch (WorkflowOperationException)
          {
            // Rethrown unchanged; the outer catch also rethrows these types without calling
            // UpdateStatus.
            throw;
          }
          catch (WorkflowAbortedException)
          {
            throw;
          }
          catch (WorkflowActivationException)
          {
            // Reaches the outer generic catch, which records it through UpdateStatus before
            // rethrowing.
            throw;
          }
          catch (WorkflowValidationException e)
          {
            throw new WorkflowActivationException(
              a_activationParameters.InstanceId,
              e.Message,
              e);
          }
          catch (WorkflowExceptionHandledException e)
          {
            // exception handled
            if (Logger.Current.IsLogging(LogLevel.Debug, LogComponent))
            {
              Logger.LogWarning(LogComponent, e.Message, null, a_activationParameters.InstanceId);
            }
          }
          catch (Exception e)
          {
            throw new WorkflowActivationException(
              a_activationParameters.InstanceId,
              string.Format(WorkflowServices.BladPodczasTworzeniaInstancjiProcesu0, a_activationParameters.InstanceId),
              e);
          }
        }
      }
      catch (WorkflowOperationException)
      {
        throw;
      }
      catch (WorkflowAbortedException)
      {
        throw;
      }
      catch (Exception e)
      {
        // Validation and unexpected failures, already wrapped as WorkflowActivationException, are
        // stored here before propagating.
        m_workflowActivationRequestPersister.UpdateStatus(a_activationParameters.InstanceId, e);
        throw;
      }

      // Workflow start may be executed in asynchronous mode, we cannot rely on
      // the status persisted in DB to know whether the state representation is available.
      return new Lazy<IStateRepresentation>(() => stateRepresentation).Force();
    }

    #endregion
  }
}
