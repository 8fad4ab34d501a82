namespace RentaRel.Framework.Mvc.ConfigurationSections
{
    /// <summary>
    /// Values rise with the amount of detail shown. ContextDependent picks Diagnostic or Normal per
    /// request, so it is not a fixed level.
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Shows the exception type, description (friendly) and Guid
        /// </summary>
        Simple = 0,

        /// <summary>
        /// Like Simple, but shows a stack trace
        /// </summary>
        Normal = 1,

        /// <summary>
        /// Like Normal, but shows the inner exception details
        /// </summary>
        Diagnostic = 2,

        /// <summary>
        /// Diagnostich if the user is admin or on localhost, Normal otherwise
        /// </summary>
        ContextDependent = 3
    }
}
