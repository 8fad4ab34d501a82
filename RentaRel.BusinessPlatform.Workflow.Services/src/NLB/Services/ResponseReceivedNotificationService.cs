/*
 * Lets one thread wait up to five seconds for the diagnostic response from a given component
 * address while another thread delivers incoming responses. WiatForResponse publishes the address
 * it expects. NotifyResponseReceived ignores responses from any other address, and it stores a
 * matching response and signals the event. The expected address and the stored response are single
 * fields, so only one wait can be in progress at a time.
 */
using System;
using System.Threading;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class ResponseReceivedNotificationService : IResponseReceivedNotificationService
    {
        private readonly AutoResetEvent _autoResetEvent = new AutoResetEvent(false);
        private volatile string _componentAddress = string.Empty;
        private ComponentDiagnosticInfoResponseMessage _responseMessage;

        public void NotifyResponseReceived(ComponentDiagnosticInfoResponseMessage responseMessage)
        {
            if (_componentAddress.Equals(responseMessage.DiagnosticInfo.Address))
            {
                _responseMessage = responseMessage;
                _autoResetEvent.Set();
            }
        }

        public void WiatForResponse(string componentAddress, Action<ComponentDiagnosticInfoResponseMessage> responseReceivedAction, Action responseReceiveTimeoutAction)
        {
            _componentAddress = componentAddress;
            if (_autoResetEvent.WaitOne(TimeSpan.FromSeconds(5)))
                responseReceivedAction(_responseMessage);
            else
                responseReceiveTimeoutAction();
            // Clearing the expected address afterwards makes later responses from that component
            // be ignored.
            _componentAddress = string.Empty;
            _responseMessage = null;
        }
    }
}
