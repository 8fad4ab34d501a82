namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Resource version interface
    /// </summary>
    public interface IResourceVersion
    {
        /// <summary>
        /// Version string used to tell resource releases apart.
        /// </summary>
        string Version { get; }
    }
}
