// Stands in for RentaRel.Document.Services.Core.Repository.IRepository, the store templates are read from.
namespace RentaRel.Document.Services.Core.Repository
{
    /// <summary>
    /// Reads templates by path.
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Gets the template stored at <paramref name="templatePath"/>.
        /// </summary>
        byte[] GetTemplate(string templatePath);
    }
}
