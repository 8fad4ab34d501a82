/*
 * Contract for creating a workflow from activation parameters and a task message that may be null,
 * returning a Lazy state representation.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
  using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
  using System;
  using RentaRel.BusinessPlatform.Workflow.Activation;
  using RentaRel.WorkflowStateMachine;

  internal interface IWorkflowCreateService
  {
    Lazy<IStateRepresentation> CreateWorkflow(WorkflowActivationParameters a_activationParameters, TaskMessage a_message);
  }
}
