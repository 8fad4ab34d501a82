namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Storage for attempt counts per operation context. Breach state and whether the breach was
    /// audited are tracked apart, so an implementation can answer IsLimitBreachAudited before
    /// auditing again and then call RegisterLimitBreachAudited.
    /// </summary>
    public interface IBusinessOperationsStore
    {
        /// <summary>
        /// Increments the operation attempts
        /// </summary>
        /// <param name="operationContext">The operation context</param>
        void Increment(BusinessOperationContext operationContext);

        /// <summary>
        /// Checks if the operations maximum attemps are reached
        /// </summary>
        /// <param name="operationContext">The operation context</param>
        /// <returns>
        ///     true: if the operation attempts were breached,
        ///     false: otherwise
        /// </returns>
        bool IsLimitBreached(BusinessOperationContext operationContext);

        /// <summary>
        /// Checks if the operation breach has been audited
        /// </summary>
        /// <param name="operationContext">The operation context</param>
        /// <returns>
        ///     true: if the operation was audited,
        ///     false: otherwise
        /// </returns>
        bool IsLimitBreachAudited(BusinessOperationContext operationContext);

        /// <summary>
        /// Marks the operation as audited 
        /// </summary>
        /// <param name="operationContext">The operaton context</param>
        void RegisterLimitBreachAudited(BusinessOperationContext operationContext);
    }
}
