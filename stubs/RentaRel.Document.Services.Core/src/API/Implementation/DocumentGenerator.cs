// Stands in for the document generation engine (RentaRel.Document.Services.Core.API.Implementation.DocumentGenerator).
// A template is a document whose text holds placeholders {{xpath}}: each is replaced by the value the
// XPath expression selects in the data, taken from the data's root element. A template packed as a zip
// (Office Open XML, OpenDocument) has the placeholders of its XML parts filled; any other template is
// filled as UTF-8 text. Data are validated against the schema (XSD) when one is given.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using RentaRel.Document.Services.Core.Repository;
using RentaRel.Framework;
using RentaRel.VersionServer;
using Unity;

namespace RentaRel.Document.Services.Core.API.Implementation
{
    /// <summary>
    /// Fills templates with XML data.
    /// </summary>
    public class DocumentGenerator
    {
        private static readonly Regex Placeholder = new Regex(@"\{\{(.+?)\}\}", RegexOptions.Compiled);

        /// <summary>
        /// Takes the repository from the version server registered in <see cref="ObjectBuilder"/>, if any.
        /// </summary>
        public DocumentGenerator()
        {
            if (ObjectBuilder.CurrentContainer.IsRegistered<IVersionServerService>())
            {
                Repository = new VersionServerRepository(
                    ObjectBuilder.GetInstance<IVersionServerBrowser>(), ObjectBuilder.GetInstance<IVersionServerService>());
            }
        }

        /// <summary>
        /// Gets the repository of templates and schemas; <see langword="null"/> when none is registered.
        /// </summary>
        public IRepository Repository { get; }

        /// <summary>
        /// Fills the template with the data; the result has the template's format.
        /// </summary>
        public byte[] Generate(byte[] template, string data, string schemaXml)
        {
            var dataDocument = XDocument.Parse(data);
            if (!string.IsNullOrEmpty(schemaXml))
            {
                var schemas = new XmlSchemaSet();
                schemas.Add(null, XmlReader.Create(new StringReader(schemaXml)));
                // Without a handler the first validation error is thrown.
                dataDocument.Validate(schemas, null);
            }
            var root = dataDocument.Root;

            if (template.Length < 4 || template[0] != 'P' || template[1] != 'K')
            {
                var text = Encoding.UTF8.GetString(template);
                return Encoding.UTF8.GetBytes(Fill(text, root, text.TrimStart('\uFEFF', ' ', '\r', '\n', '\t').StartsWith("<")));
            }

            using (var input = new ZipArchive(new MemoryStream(template), ZipArchiveMode.Read))
            using (var output = new MemoryStream())
            {
                using (var result = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    foreach (var entry in input.Entries)
                    {
                        // OpenDocument wants its "mimetype" entry stored uncompressed.
                        var copy = result.CreateEntry(entry.FullName,
                            entry.FullName == "mimetype" ? CompressionLevel.NoCompression : CompressionLevel.Optimal);
                        using (var source = entry.Open())
                        using (var target = copy.Open())
                        {
                            if (entry.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                            {
                                var text = new StreamReader(source, Encoding.UTF8).ReadToEnd();
                                var bytes = new UTF8Encoding(false).GetBytes(Fill(text, root, true));
                                target.Write(bytes, 0, bytes.Length);
                            }
                            else
                            {
                                source.CopyTo(target);
                            }
                        }
                    }
                }
                return output.ToArray();
            }
        }

        private static string Fill(string text, XElement root, bool escapeXml)
        {
            return Placeholder.Replace(text, m =>
            {
                var expression = m.Groups[1].Value.Trim();
                // Inside XML the expression's quotes and brackets are escaped; the XPath needs them plain.
                if (escapeXml)
                    expression = WebUtility.HtmlDecode(expression);
                var value = ToText(root.XPathEvaluate(expression));
                return escapeXml ? SecurityElement.Escape(value) : value;
            });
        }

        private static string ToText(object result)
        {
            if (result is IEnumerable nodes && !(result is string))
            {
                var first = nodes.Cast<XObject>().FirstOrDefault();
                switch (first)
                {
                    case null: return string.Empty;
                    case XElement element: return element.Value;
                    case XAttribute attribute: return attribute.Value;
                    case XText textNode: return textNode.Value;
                    default: return first.ToString();
                }
            }
            return System.Convert.ToString(result, CultureInfo.InvariantCulture);
        }
    }
}
