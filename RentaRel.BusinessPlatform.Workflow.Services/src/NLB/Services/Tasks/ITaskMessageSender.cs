/*
 * Internal ZeroMQ sender: SendMessage takes a timeout callback given the ZmqSocket and message,
 * while SendAsyncMessage takes none.
 */
using System;
using System.Security;

using ZeroMQ;

using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services.Tasks
{
  internal interface ITaskMessageSender
  {
    void SendMessage(TaskMessage a_message, Action<ZmqSocket, TaskMessage> a_timeoutAction);

    void SendAsyncMessage(TaskMessage a_message);
  }
}
