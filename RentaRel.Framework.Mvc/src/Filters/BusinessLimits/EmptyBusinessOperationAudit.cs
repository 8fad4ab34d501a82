/*
 * A do-nothing audit: both breach callbacks return at once, so a limit breach is neither recorded
 * nor logged as a warning.
 */
namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// An audit that records nothing.
    /// </summary>
    public class EmptyBusinessOperationAudit : IBusinessOperationAudit
    {
        public void OperationLimitBreached(BusinessOperationContext context)
        {
        }

        public void OperationLimitBreachedLogWarning(BusinessOperationContext context)
        {
        }
    }
}
