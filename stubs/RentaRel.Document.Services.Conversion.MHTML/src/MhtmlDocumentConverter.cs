// Stands in for RentaRel.Document.Services.Conversion.MHTML.MhtmlDocumentConverter: renders the document
// as HTML and packs the page as a MIME (multipart/related) web archive.
using System;
using System.Text;
using RentaRel.Document.Services.Api.Conversion;
using RentaRel.Document.Services.Core.API.Html;

namespace RentaRel.Document.Services.Conversion.MHTML
{
    /// <summary>
    /// Converts documents to MHTML.
    /// </summary>
    public class MhtmlDocumentConverter : IDocumentConverter
    {
        private readonly DocumentToHtmlConverter _htmlConverter;

        public MhtmlDocumentConverter(DocumentToHtmlConverter htmlConverter)
        {
            _htmlConverter = htmlConverter;
        }

        public bool CanConvert(ConversionFormat outputFormat)
        {
            return outputFormat == ConversionFormat.Mhtml;
        }

        public byte[] Convert(byte[] document, ConversionFormat outputFormat)
        {
            if (!CanConvert(outputFormat))
                throw new NotSupportedException("The MHTML converter does not produce the format " + outputFormat + ".");

            var boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
            var html = Encoding.UTF8.GetBytes(_htmlConverter.ConvertToHtml(document));
            var mhtml = new StringBuilder()
                .Append("MIME-Version: 1.0\r\n")
                .Append("Content-Type: multipart/related; type=\"text/html\"; boundary=\"").Append(boundary).Append("\"\r\n\r\n")
                .Append("--").Append(boundary).Append("\r\n")
                .Append("Content-Type: text/html; charset=\"utf-8\"\r\n")
                .Append("Content-Transfer-Encoding: base64\r\n")
                .Append("Content-Location: file:///document.html\r\n\r\n")
                .Append(System.Convert.ToBase64String(html, Base64FormattingOptions.InsertLineBreaks)).Append("\r\n")
                .Append("--").Append(boundary).Append("--\r\n");
            return Encoding.ASCII.GetBytes(mhtml.ToString());
        }
    }
}
