namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Folder containing CSS files.
    /// </summary>
    public interface ICssFolder
    {
        /// <summary>
        /// Path of the folder holding the component's CSS files.
        /// </summary>
        string CssFolder { get; }
    }
}
