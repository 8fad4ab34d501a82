/*
 * Client contract for sending a TaskMessage, with separate plain and async send methods.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
  public interface ITaskMessageService
  {
    void SendMessage(TaskMessage a_message);

    void SendAsyncMessage(TaskMessage a_message);
  }
}
