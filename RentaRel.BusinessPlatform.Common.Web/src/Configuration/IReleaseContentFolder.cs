namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Release Content Folder
    /// </summary>
    public interface IReleaseContentFolder
    {
        /// <summary>
        /// Folder from which release content resources are taken from.
        /// </summary>
        string ReleaseContentFolder { get; }
    }
}
