/*
 * Serializable wrapper that carries activation parameters as the object of a TaskMessage.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Activation.Messages
{
  using System;
  using RentaRel.BusinessPlatform.Workflow.Activation;

  [Serializable]
  public sealed class WorkflowActivationRequestMessage
  {
    public WorkflowActivationParameters Parameters { get; set; }
  }
}
