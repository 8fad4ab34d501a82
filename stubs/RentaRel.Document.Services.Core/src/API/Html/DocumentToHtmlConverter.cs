// Stands in for the engine's document-to-HTML converter: turns the paragraphs of a Word (docx),
// OpenDocument (odt, flat fodt) or plain-text document into an HTML page; an HTML document is kept as it is.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace RentaRel.Document.Services.Core.API.Html
{
    /// <summary>
    /// Renders a document's text, paragraph by paragraph, as HTML.
    /// </summary>
    public class DocumentToHtmlConverter
    {
        private static readonly XNamespace Word = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace OdfText = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";

        /// <summary>
        /// Gets the document as an HTML page.
        /// </summary>
        public string ConvertToHtml(byte[] document)
        {
            string[] paragraphs;
            if (document.Length >= 4 && document[0] == 'P' && document[1] == 'K')
            {
                using (var package = new ZipArchive(new MemoryStream(document), ZipArchiveMode.Read))
                {
                    var wordBody = package.GetEntry("word/document.xml");
                    var odfBody = package.GetEntry("content.xml");
                    if (wordBody != null)
                        paragraphs = Load(wordBody).Descendants(Word + "p")
                            .Select(p => string.Concat(p.Descendants(Word + "t").Select(t => t.Value))).ToArray();
                    else if (odfBody != null)
                        paragraphs = OdfParagraphs(Load(odfBody));
                    else
                        throw new NotSupportedException("The package is neither a Word nor an OpenDocument text.");
                }
            }
            else
            {
                var text = Encoding.UTF8.GetString(document).TrimStart('\uFEFF');
                var start = text.TrimStart();
                if (start.StartsWith("<!DOCTYPE html", StringComparison.OrdinalIgnoreCase)
                    || start.StartsWith("<html", StringComparison.OrdinalIgnoreCase))
                    return text;
                paragraphs = start.StartsWith("<")
                    ? OdfParagraphs(XDocument.Parse(text))
                    : text.Replace("\r\n", "\n").Split('\n');
            }

            var html = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"/></head><body>\n");
            foreach (var paragraph in paragraphs)
                html.Append("<p>").Append(WebUtility.HtmlEncode(paragraph)).Append("</p>\n");
            return html.Append("</body></html>\n").ToString();
        }

        private static XDocument Load(ZipArchiveEntry entry)
        {
            using (var stream = entry.Open())
                return XDocument.Load(stream);
        }

        private static string[] OdfParagraphs(XDocument content)
        {
            return content.Descendants().Where(e => e.Name == OdfText + "p" || e.Name == OdfText + "h")
                .Select(e => e.Value).ToArray();
        }
    }
}
