/*
 * Enforces per-user business operation limits on incoming WCF messages. Each request with a known
 * user and SOAP action goes through BusinessLimitCheck.CountAndCheck, which counts it in the store
 * and audits a breach; a breach then becomes a FaultException before the operation is dispatched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// WCF counterpart of the business limits filter: counts each call of a signed-in user per SOAP
    /// action and answers a fault once the user is over the limit.
    /// </summary>
    public class BusinessLimitMessageInspector : IDispatchMessageInspector
    {
        private readonly IBusinessOperationsStore m_store;
        private readonly IBusinessOperationUserIdProvider m_userIdProvider;
        private readonly IBusinessOperationAudit m_audit;

        public BusinessLimitMessageInspector(IBusinessOperationsStore a_store, IBusinessOperationUserIdProvider a_userIdProvider, IBusinessOperationAudit a_audit)
        {
            m_store = a_store;
            m_userIdProvider = a_userIdProvider;
            m_audit = a_audit;
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            var userId = m_userIdProvider.GetCurrentUserId();
            var action = request.Headers.Action;
            // Calls without a signed-in user or without an Action header are neither counted nor
            // refused.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(action))
            {
                return null;
            }
            if (BusinessLimitCheck.CountAndCheck(new BusinessOperationContext(userId, action), m_store, m_audit))
            {
                // The attempt was already counted, so refused calls keep raising the count.
                throw new FaultException("Business operation limit exceeded.");
            }
            // No correlation state is needed, since BeforeSendReply does nothing.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
