/*
 * Internal contract that handles a single TaskMessage per call.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices
{
  internal interface ITaskMessageHandlerService
  {
    void HandleMessage(TaskMessage a_message);
  }
}
