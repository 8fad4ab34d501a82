/*
 * Creates and starts a workflow through IWorkflowRuntime, but only when the persister holds a
 * status other than Started. Runtime exceptions are sorted by type. Operation and aborted
 * exceptions are swallowed. A handled exception returns early. Validation, activation and
 * unexpected exceptions reach the outer catch and go to HandleActivationException. That method
 * updates the status, closes any task as an error and logs, so CreateWorkflow itself does not
 * rethrow them. HandleException is also handed to the runtime as a callback. Each exit returns a
 * Lazy that asks the instance information service for state only when Value is read.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using System;
  using RentaRel.BusinessPlatform.Core;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.BusinessPlatform.Workflow.Hosting;
  using RentaRel.BusinessPlatform.Workflow.Services.Exceptions;
  using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
  using RentaRel.Framework.Log;
  using RentaRel.WorkflowStateMachine;
  using RentaRel.WorkflowStateMachine.Exceptions;
  using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

  /// <summary>
  ///  Workflow create service using <see cref="IWorkflowRuntime"/>.
  /// </summary>
  internal sealed class RuntimeWorkflowCreateService : IWorkflowCreateService
  {
    #region Fields

    private readonly IWorkflowActivationRequestPersister m_workflowActivationRequestPersister;
    private readonly IWorkflowRuntime m_workflowRuntime;
    private readonly NLB.Services.Tasks.ITaskCloseService m_taskCloseService;
    private readonly global::RentaRel.BusinessPlatform.Workflow.Activities.Services.IWorkflowInstanceInformation m_instanceInformationService;

    #endregion

    #region C-tor

    public RuntimeWorkflowCreateService(
      IWorkflowRuntime a_workflowRuntime,
      Workflow.Activities.Services.IWorkflowInstanceInformation a_instanceInformationService,
      IWorkflowActivationRequestPersister a_workflowActivationRequestPersister,
      NLB.Services.Tasks.ITaskCloseService a_taskCloseService)
    {
      if (a_workflowRuntime == null)
      {
        throw new ArgumentNullException("a_workflowRuntime");
      }
      if (a_instanceInformationService == null)
      {
        throw new ArgumentNullException("a_instanceInformationService");
      }
      if (a_workflowActivationRequestPersister == null)
      {
        throw new ArgumentNullException("a_workflowActivationRequestPersister");
      }
      if (a_taskCloseService == null)
      {
        throw new ArgumentNullException("a_taskCloseService");
      }

      m_workflowRuntime = a_workflowRuntime;
      m_instanceInformationService = a_instanceInformationService;
      m_workflowActivationRequestPersister = a_workflowActivationRequestPersister;
      m_taskCloseService = a_taskCloseService;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Creates workflow instance.
    /// </summary>
    public Lazy<IStateRepresentation> CreateWorkflow(WorkflowActivationParameters a_activationParameters, TaskMessage a_message)
    {
      // This check sits outside the try, so a null argument throws to the caller instead of being
      // recorded through HandleActivationException.
      if (a_activationParameters == null)
      {
        throw new ArgumentNullException("a_activationParameters");
      }

      try
      {
        var status = m_workflowActivationRequestPersister.GetStatus(a_activationParameters.InstanceId);

        // With no stored status, or with Started, nothing is started and no task is closed; the
        // method still returns the Lazy.
        if (status.HasValue && status.Value != WorkflowActivationStatus.Started)
        {
          try
          {
            // creates and starts workflow
            m_workflowRuntime.StartWorkflow(a_activationParameters, e => HandleException(a_activationParameters, a_message, e));
          }
          catch (WorkflowOperationException)
          {
            // exception handled
          }
          catch (WorkflowAbortedException)
          {
          }
          catch (WorkflowActivationException)
          {
            // Rethrowing here does not leave the method: the outer catch receives it and calls
            // HandleActivationException.
            throw;
          }
          catch (WorkflowValidationException e)
          {
            throw new WorkflowActivationException(
              a_activationParameters.InstanceId,
              e.Message,
              e);
          }
          catch (WorkflowExceptionHandledException)
          {
            // exception handled
            return new Lazy<IStateRepresentation>(() => m_instanceInformationService.TryGetWorkflowState(a_activationParameters.InstanceId));
          }
          catch (Exception e)
          {
            // Unexpected exceptions are wrapped with the instance id, then caught by the outer
            // catch like the other wrapped ones.
            throw new WorkflowActivationException(a_activationParameters.InstanceId, string.Format(WorkflowServices.BladPodczasTworzeniaInstancjiProcesu0, a_activationParameters.InstanceId), e);
          }

          // The task is closed only when one was given; callers without a task, such as the
          // in-process activator, pass null.
          if (a_message != null)
          {
            m_taskCloseService.CloseCompletedTask(a_message);
          }
        }
      }
      catch (Exception e)
      {
        HandleActivationException(a_activationParameters, a_message, e);
      }

      return new Lazy<IStateRepresentation>(() => m_instanceInformationService.TryGetWorkflowState(a_activationParameters.InstanceId));
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Callback given to the runtime: operation and aborted exceptions close the task as completed,
    /// everything else is treated as an activation failure. It always returns true.
    /// </summary>
    private bool HandleException(WorkflowActivationParameters a_activationParameters, TaskMessage a_message, Exception a_exception)
    {
      if (a_exception is WorkflowOperationException || a_exception is WorkflowAbortedException)
      {
        if (a_message != null)
        {
          m_taskCloseService.CloseCompletedTask(a_message);
        }
        return true;
      }

      return HandleActivationException(a_activationParameters, a_message, a_exception);
    }

    private bool HandleActivationException(WorkflowActivationParameters a_activationParameters, TaskMessage a_message, Exception a_exception)
    {
      // UpdateStatus runs first, so the failure is stored even when there is no task to close.
      m_workflowActivationRequestPersister.UpdateStatus(a_activationParameters.InstanceId, a_exception);

      if (a_message != null)
      {
        m_taskCloseService.CloseErrorTask(a_message, a_exception);
      }

      Logger.LogFatal(string.Format(WorkflowServices.BladPodczasTworzeniaInstancjiProcesu0, a_activationParameters.InstanceId), a_exception);

      return true;
    }

    #endregion
  }
}
