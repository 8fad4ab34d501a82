/*
 * Contract for a handler that receives one TaskMessage at a time.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
  public interface ITaskMessageHandler
  {
    void Handle(TaskMessage a_taskMessage);
  }
}
