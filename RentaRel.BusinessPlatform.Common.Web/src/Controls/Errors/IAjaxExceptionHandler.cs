namespace RentaRel.BusinessPlatform.Common.Web.Controls.Errors
{
    /// <summary>
    /// Provides client side exception handler function name.
    /// </summary>
    public interface IAjaxExceptionHandler
    {
        /// <summary>
        /// Client Side exception handler
        /// </summary>
        string ClientExceptionHandler { get; }
    }
}
