namespace RentaRel.BusinessPlatform.Common.Web.Security
{
    /// <summary>
    /// How much of an error the web layer shows to the user.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Production: exception texts are hidden behind a generic message.
        /// </summary>
        Release,

        /// <summary>
        /// Exception details are shown.
        /// </summary>
        Detailed,

        /// <summary>
        /// The error page is shown.
        /// </summary>
        ERROR_PAGE
    }
}
