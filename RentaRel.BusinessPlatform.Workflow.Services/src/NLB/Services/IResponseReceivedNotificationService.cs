/*
 * WiatForResponse takes a component address plus response and timeout callbacks, while
 * NotifyResponseReceived hands in a diagnostic response message.
 */
using System;

using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
  public interface IResponseReceivedNotificationService
  {
    void NotifyResponseReceived(ComponentDiagnosticInfoResponseMessage responseMessage);

    void WiatForResponse(string componentAddress, Action<ComponentDiagnosticInfoResponseMessage> responseReceivedAction, Action responseReceiveTimeoutAction);
  }
}
