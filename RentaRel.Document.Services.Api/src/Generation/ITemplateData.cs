namespace RentaRel.Document.Services.Api.Generation
{
    /// <summary>
    /// Names a template and its schema in the repository, with the XML data to populate the template with.
    /// </summary>
    public interface ITemplateData
    {
        /// <summary>
        /// Gets the repository path of the template.
        /// </summary>
        string TemplatePath { get; }

        /// <summary>
        /// Gets the repository path of the schema of the data.
        /// </summary>
        string SchemaPath { get; }

        /// <summary>
        /// Gets the data, in XML.
        /// </summary>
        string Data { get; }
    }
}
