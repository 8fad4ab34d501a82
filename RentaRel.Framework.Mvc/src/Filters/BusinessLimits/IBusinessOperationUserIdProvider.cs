namespace RentaRel.Framework.Mvc.Filters.BusinessLimits
{
    /// <summary>
    /// Identifies the user whose business operation attempts are counted.
    /// </summary>
    public interface IBusinessOperationUserIdProvider
    {
        /// <summary>
        /// Gets the current logged in user id.
        /// </summary>
        /// <returns>The user id</returns>
        string GetCurrentUserId();
    }
}
