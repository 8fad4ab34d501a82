namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Supplies the maximum number of attempts allowed for an operation context.
    /// </summary>
    public interface IBusinessOperationsLimitProvider
    {
        /// <summary>
        /// Gets the maximum attempts for the operation
        /// </summary>
        /// <param name="operation">The operation context</param>
        /// <returns>The maximum attempts</returns>
        int GetLimitFor(BusinessOperationContext operation);
    }
}
