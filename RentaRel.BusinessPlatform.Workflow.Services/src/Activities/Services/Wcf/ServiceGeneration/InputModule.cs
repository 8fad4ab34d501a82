using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel.Description;
using System.Xml;
using System.Xml.Schema;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activities.Services.Wcf.ServiceGeneration
{
    /// <summary>
    /// Reads the inputs of a generation: each file is a WSDL document or an XML schema.
    /// </summary>
    internal sealed class InputModule
    {
        private InputModule(List<MetadataSection> a_metadataDocuments)
        {
            MetadataDocuments = a_metadataDocuments;
        }

        /// <summary>
        /// The metadata read, one section per file.
        /// </summary>
        public List<MetadataSection> MetadataDocuments { get; }

        /// <summary>
        /// The client configuration given with the inputs; none is read from WSDL files.
        /// </summary>
        public System.Configuration.Configuration InputConfiguration => null;

        public static InputModule LoadInputs(Options a_options)
        {
            var documents = new List<MetadataSection>();
            foreach (var input in a_options.Inputs ?? new string[0])
            {
                using (var reader = XmlReader.Create(input))
                {
                    reader.MoveToContent();
                    if (reader.LocalName == "schema" && reader.NamespaceURI == XmlSchema.Namespace)
                    {
                        documents.Add(MetadataSection.CreateFromSchema(XmlSchema.Read(reader, null)));
                    }
                    else if (reader.LocalName == "definitions")
                    {
                        documents.Add(MetadataSection.CreateFromServiceDescription(System.Web.Services.Description.ServiceDescription.Read(reader)));
                    }
                    else
                    {
                        throw new InvalidDataException(string.Format("'{0}' is neither a WSDL document nor an XML schema.", input));
                    }
                }
            }

            return new InputModule(documents);
        }
    }
}
