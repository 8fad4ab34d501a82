using System.ServiceModel;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Api.Generation;

namespace RentaRel.Document.Services.Host.Wcf
{
    /// <summary>
    /// Public contract for clients; renaming operations or parameters changes the wire contract.
    /// </summary>
    [ServiceContract]
    public interface IDocumentWcfService
    {
        /// <summary>
        /// Generates a document by populating the values from the data XML into the specified template.
        /// </summary>
        /// <param name="template">
        ///     A template that will be populated with the data appropriate for the given schema.
        /// </param>
        /// <param name="data">
        ///     A string in XML format, containing the values that are to be used for form field population.
        /// </param>
        /// <param name="schemaXml">
        ///     A string in XML format, containing the properties and types of the various values in the data parameter.
        /// </param>
        /// <returns>
        ///     A byte array containing the populated document; the document is in the same format as the template.
        /// </returns>
        [OperationContract]
        byte[] GenerateDocument(byte[] template, string data, string schemaXml);

        /// <summary>
        /// Generates a document by populating the values from the data XML into the specified template;
        /// then converts it to the specified output format.
        /// </summary>
        /// <param name="template">
        ///     A template that will be populated with the data appropriate for the given schema.
        /// </param>
        /// <param name="data">
        ///     A string in XML format, containing the values that are to be used for form field population.
        /// </param>
        /// <param name="schemaXml">
        ///     A string in XML format, containing the properties and types of the various values in the data parameter.
        /// </param>
        /// <param name="outputFormat">
        ///     {@link ConversionFormat} enumerated value that represents the format of the returned document.
        /// </param>
        /// <returns>
        ///     A byte array containing the populated and converted document; the document is in the specified format.
        /// </returns>
        [OperationContract]
        byte[] GenerateToFormat(byte[] template, string data, string schemaXml, ConversionFormat outputFormat);

        /// <summary>
        /// Generates a document by populating the values from the data XML into the specified template (read from the repository); 
        /// builds an XML document tree based on the specified schema (read from the repository).
        /// </summary>
        /// <param name="templatePath">
        ///     The path of the template that will be populated with the data appropriate for the given schema.
        /// </param>
        /// <param name="data">
        ///     A string in XML format, containing the values that are to be used for form field population.
        /// </param>
        /// <param name="schemaPath">
        ///     The path of the schema of the XML tree that must be built for the form field population.
        /// </param>
        /// <returns>
        ///     A byte array containing the populated document; the document is in the same format as the template.
        /// </returns>
        [OperationContract]
        byte[] RepositoryGenerateDocument(string templatePath, string data, string schemaPath);

        /// <summary>
        /// Generates a document by populating the values from the data XML into the specified template (read from the repository); 
        /// builds an XML document tree based on the specified schema (read from the repository). 
        /// Then converts it to the specified output format.
        /// </summary>
        /// <param name="templatePath">
        ///     The path of the template that will be populated with the data appropriate for the given schema.
        /// </param>
        /// <param name="data">
        ///     A string in XML format, containing the values that are to be used for form field population.
        /// </param>
        /// <param name="schemaPath">
        ///     The path of the schema of the XML tree that must be built for the form field population.
        /// </param>
        /// <param name="outputFormat">
        ///     {@link ConversionFormat} enumerated value that represents the format of the returned document.
        /// </param>
        /// <returns>
        ///     A byte array containing the populated and converted document; the document is in the specified format.
        /// </returns>
        [OperationContract]
        byte[] RepositoryGenerateToFormat(string templatePath, string data, string schemaPath, ConversionFormat outputFormat);

        /// <summary>
        /// Takes a document in the input format determined by the library and returns the document 
        /// converted to the specified output format, which can be different than the input format.
        /// </summary>
        /// <param name="document">
        ///     A document in a format supported by the library.
        /// </param>
        /// <param name="outputFormat">
        ///     Conversion format enumerated value that corresponds to the desired output format.
        /// </param>
        /// <returns>
        ///     A byte array containing the populated document, converted to the specified format.
        /// </returns>
        [OperationContract]
        byte[] Convert(byte[] document, ConversionFormat outputFormat);

        /// <summary>
        /// Generates a document by populating the values from the template data XML into the specified template (read from the repository);
        /// builds an XML document tree based on the specified schema (read from the repository).
        /// </summary>
        /// <param name="templateData">
        ///     <see cref="ITemplateData"/> containing template and schema paths, and a string in XML format which holds 
        ///     the values that are to be used for form field population.
        /// </param>
        /// <param name="generationParameters">
        ///     <see cref="GenerationParameters"/> whose usage is deprecated.
        /// </param>
        /// <returns>
        ///     A byte array containing the populated document; the document is in the same format as the template.
        /// </returns>
        [OperationContract]
        byte[] Generate(ITemplateData templateData, GenerationParameters generationParameters);
    }
}
