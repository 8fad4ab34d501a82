// Stands in for RentaRel.Document.Services.Core.Repository.ISchemaRepository, a repository that also holds data schemas.
namespace RentaRel.Document.Services.Core.Repository
{
    /// <summary>
    /// Reads data schemas by path.
    /// </summary>
    public interface ISchemaRepository
    {
        /// <summary>
        /// Gets the schema (XSD) stored at <paramref name="schemaPath"/>; an empty path gives an empty schema.
        /// </summary>
        string GetSchemaXml(string schemaPath);
    }
}
