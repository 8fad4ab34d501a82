/*
 * Asks the running components for diagnostic information by sending one request message, and
 * returns the list carried by the response. The returned value is whatever the callbacks assigned
 * before SendMessage returned: the response's components, an empty sequence if the timeout
 * callback ran, or null if neither callback ran.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
    internal class ComponentsDiagnosticInfoProvider : IComponentsDiagnosticInfoProvider
    {
        private readonly IMessageSender _messageSender;

        public ComponentsDiagnosticInfoProvider(IMessageSender messageSender)
        {
            _messageSender = messageSender;
        }

        public IEnumerable<ComponentDiagnosticInfo> GetAvailableComponents()
        {
            IEnumerable<ComponentDiagnosticInfo> components = null;

            _messageSender.SendMessage<ComponentsDiagnosticResponseMessage>(
            new ComponentsDiagnosticRequestMessage(), m => components = m.Components,
                 m => components = Enumerable.Empty<ComponentDiagnosticInfo>()); // empty collection means timeout

            return components;
        }
    }
}
