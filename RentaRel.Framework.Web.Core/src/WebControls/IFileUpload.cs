using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// FileUpload
    /// </summary>
    public interface IFileUpload : IFileUploadMethod
    {
        /// <summary>
        /// Szerokość kontrolki
        /// </summary>
        Unit Width { get; set; }

        /// <summary>
        /// Wysokość kontrolki
        /// </summary>
        Unit Height { get; set; }
    }
}
