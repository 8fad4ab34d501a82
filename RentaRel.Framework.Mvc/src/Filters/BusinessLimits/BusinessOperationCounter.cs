using System.Net;
using System.Web.Mvc;

namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Global MVC filter that counts each user's business operations and refuses one (429) once the
    /// user is over its limit. The first refusal is audited as a breach, later ones as warnings.
    /// Anonymous requests are not counted.
    /// </summary>
    public class BusinessOperationCounter : FilterAttribute, IActionFilter
    {
        private readonly IBusinessOperationFilter m_filter;
        private readonly IBusinessOperationsStore m_store;
        private readonly IBusinessOperationUserIdProvider m_userIdProvider;
        private readonly IBusinessOperationAudit m_audit;

        public BusinessOperationCounter(IBusinessOperationFilter a_filter, IBusinessOperationsStore a_store,
            IBusinessOperationUserIdProvider a_userIdProvider, IBusinessOperationAudit a_audit)
        {
            m_filter = a_filter;
            m_store = a_store;
            m_userIdProvider = a_userIdProvider;
            m_audit = a_audit;
        }

        public void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (!m_filter.IsBusinessOperation(filterContext.ActionDescriptor))
            {
                return;
            }
            var userId = m_userIdProvider.GetCurrentUserId();
            if (string.IsNullOrEmpty(userId))
            {
                return;
            }
            var descriptor = filterContext.ActionDescriptor;
            var context = new BusinessOperationContext(userId, descriptor.ControllerDescriptor.ControllerName + "." + descriptor.ActionName);
            if (BusinessLimitCheck.CountAndCheck(context, m_store, m_audit))
            {
                filterContext.Result = new HttpStatusCodeResult(429, "Business operation limit exceeded");
            }
        }

        public void OnActionExecuted(ActionExecutedContext filterContext)
        {
        }
    }

    /// <summary>
    /// The counting shared by the MVC filter and the WCF inspector.
    /// </summary>
    internal static class BusinessLimitCheck
    {
        /// <summary>
        /// Counts the attempt; when it breaches the limit audits it and returns true.
        /// </summary>
        internal static bool CountAndCheck(BusinessOperationContext a_context, IBusinessOperationsStore a_store, IBusinessOperationAudit a_audit)
        {
            a_store.Increment(a_context);
            if (!a_store.IsLimitBreached(a_context))
            {
                return false;
            }
            if (a_store.IsLimitBreachAudited(a_context))
            {
                a_audit.OperationLimitBreachedLogWarning(a_context);
            }
            else
            {
                a_audit.OperationLimitBreached(a_context);
                a_store.RegisterLimitBreachAudited(a_context);
            }
            return true;
        }
    }
}
