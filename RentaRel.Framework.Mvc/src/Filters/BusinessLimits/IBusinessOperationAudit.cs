namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    public interface IBusinessOperationAudit
    {
        /// <summary>
        /// If the operation limit was breached, audit.
        /// </summary>
        /// <param name="context">The operation context</param>
        void OperationLimitBreached(BusinessOperationContext context);

        /// <summary>
        /// A second audit hook for a limit breach, reported as a warning.
        /// </summary>
        void OperationLimitBreachedLogWarning(BusinessOperationContext context);
    }
}
