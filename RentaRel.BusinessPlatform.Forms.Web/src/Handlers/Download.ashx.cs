/*
 * Sends a stored file to the browser as an attachment. StructureId picks the source. When it
 * equals CachedBlobKey, the bytes and file name come from the shared CachedBlobs cache under the
 * Guid in ElementId. Otherwise they are read from a data element at BlobDataSource, with the name
 * taken from DataSourceFromUser or, failing that, from the element field at DataSource. A missing
 * name becomes a localized default and gets an extension based on the MIME type detected from the
 * bytes. Gzip bytes can be passed through with Content-Encoding so the browser inflates them, and
 * large payloads are written by Copy in flushed 1 MB chunks.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Extensions;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.Framework.Mvc.Security;

namespace RentaRel.BusinessPlatform.Forms.Web.Handlers
{
    /// <summary>
    /// Handler pobierający zawartość obrazka z podformularza na formularzu głównym
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class Download : AuthenticatedHttpHandler
    {
        /// <summary>
        /// A single static cache is shared by all requests. Entries stored in it are fetched here
        /// when their key is passed as ElementId.
        /// </summary>
        public static readonly SimpleBlobCache CachedBlobs = new SimpleBlobCache();

        /// <summary>
        /// This is used only as a marker: a request whose StructureId equals it is served from
        /// CachedBlobs instead of the data module.
        /// </summary>
        public static readonly Guid CachedBlobKey = new Guid("506F0556-646B-41DB-8704-98C8E317D337");

        /// <summary>
        /// Plus signs become spaces first, then characters that Windows forbids in file names are
        /// removed. For example, "a+b/c?.pdf" becomes "a bc.pdf".
        /// </summary>
        private static string FilterBadCharacters(string a_fileName)
        {
            var fileName = a_fileName.
                Replace("+", " ");
            return fileName.Replace("\\", string.Empty).
                Replace("/", string.Empty).
                Replace(":", string.Empty).
                Replace("?", string.Empty).
                Replace("*", string.Empty).
                Replace("\"", string.Empty).
                Replace("<", string.Empty).
                Replace(">", string.Empty).
                Replace("|", string.Empty);
        }

        /// <summary>
        /// Zwraca plik do przeglądarki.
        /// </summary>
        protected override void ProcessUserRequest(HttpContext context)
        {
            // An expiry in the past, a negative Expires and private cache control stop browsers
            // and shared caches from reusing the download.
            context.Response.ExpiresAbsolute = DateTime.UtcNow.AddDays(-1d);
            context.Response.Expires = -1500;
            context.Response.CacheControl = "private";

            var queryParams = UrlEncryptor.DecryptQueryString(context.Request.Url.PathAndQuery);

            Guid structureId;
            try
            {
                structureId = new Guid(queryParams["StructureId"]);
            }
            catch
            {
                // Both a missing value and a malformed one end up here, and the caller receives a
                // localized ArgumentException.
                throw new ArgumentException(string.Format(FormsWeb.NiepoprawnaWartoscParametru0, "StructureId"));
            }

            var dataSourceFromUser = queryParams["DataSourceFromUser"];
            var dataSource = queryParams["DataSource"]?.Replace('\\', '.');
            
            var elementId = queryParams["ElementId"];
            var unpackGZip = false;
            // UnpackGZip stays false when it is absent or not a valid boolean.
            bool.TryParse(queryParams["UnpackGZip"], out unpackGZip);

            // This defaults to an empty string so the Contains check below works when the header
            // is absent.
            var headerAcceptEncoding = context.Request.Headers.Get("Accept-Encoding")?.ToLowerInvariant() ?? "";

            byte[] fileData;
            if (structureId == CachedBlobKey)
            {
                // Guid.Parse throws on a malformed key. A null entry, meaning it has expired or a
                // short-lived entry has already been read once, ends the request with an empty
                // response.
                var cachedEntry = CachedBlobs.GetData(Guid.Parse(elementId));
                if (null == cachedEntry)
                    return;

                fileData = cachedEntry.Value;
                dataSourceFromUser = cachedEntry.FileName;

            }
            else
            {
                int id;
                // An id that cannot be parsed is left as 0.
                int.TryParse(elementId, out id);
                var blobDataSource = queryParams["BlobDataSource"].Replace('\\', '.');
                var element = DmHelper.GetDataElement(structureId, id);

                if (null == element)
                    return;

                fileData = element.Get(blobDataSource) as byte[];
                // A name passed by the caller takes precedence over the name stored on the
                // element.
                if (string.IsNullOrEmpty(dataSourceFromUser))
                {
                    dataSourceFromUser = element.Get(dataSource) as string;
                }

            }

            if (string.IsNullOrEmpty(dataSourceFromUser))
            {
                dataSourceFromUser = FormsWeb.BezNazwy;
            }

            // The response is buffered and cleared so the headers set below can still be added
            // before any bytes are sent.
            context.Response.Buffer = true;
            context.Response.Clear();

            // When there are no bytes, nothing is written and the response stays empty.
            if (fileData != null)
            {
                var mimeType = fileData.GetMimeType();
                string extension;
                if (Path.HasExtension(dataSourceFromUser))
                {
                    extension = Path.GetExtension(dataSourceFromUser).ToLower();

                }
                else
                {
                    // A name without an extension gets the default one for the type detected from
                    // the bytes, so "raport" becomes "raport" plus that extension.
                    extension = ByteArrayExtensions.GetDefaultExtension(mimeType);
                    dataSourceFromUser = Path.ChangeExtension(dataSourceFromUser, extension);
                }

                context.Response.AddHeader("content-disposition",
                    GetContentDicpositionHeaderValue(dataSourceFromUser, context.Request));

                // A gzip stream starts with the bytes 0x1F 0x8B, which are 31 and 139.
                var testFileIsGzip = fileData.Length > 1 && fileData[0] == 31 && fileData[1] == 139;
                // The compressed bytes are sent unchanged and labelled as gzip encoding only when
                // the caller asked for unpacking and the browser accepts gzip. Otherwise the file
                // is sent as-is with its detected MIME type.
                if ((testFileIsGzip || extension.Equals(".gz")) && unpackGZip && headerAcceptEncoding.Contains("gzip"))
                {
                    context.Response.AppendHeader("Content-Encoding", "gzip");
                    context.Response.AppendHeader("Vary", "Accept-Encoding");
                }
                else
                {
                    context.Response.ContentType = mimeType;
                }

                Copy(fileData, context.Response);
                context.Response.End();
            }
        }

        /// <summary>
        /// Payloads up to 1 MB go out in a single write. Larger ones are sent in 1 MB chunks with a
        /// flush after each chunk, and sending stops once the client disconnects. For example, 2.5
        /// MB is sent as 1 MB, 1 MB and 0.5 MB.
        /// </summary>
        private void Copy(byte[] a_data, HttpResponse a_outStream)
        {
            var chunkSize = 1024*1024; // 1 MB chunks
            if (a_data.Length <= chunkSize)
            {
                a_outStream.BinaryWrite(a_data);
                return;
            }

            var stream = new MemoryStream(a_data);
            try
            {
                var buffer = new byte[chunkSize];
                var length = stream.Length;
                while (length > 0 && a_outStream.IsClientConnected)
                {
                    var size = stream.Read(buffer, 0, buffer.Length);
                    a_outStream.OutputStream.Write(buffer, 0, size);
                    a_outStream.Flush();
                    length -= size;
                }
            }
            catch
            {
                // Opera Bug #368177
                // Opera gets 2 requests, reads 25% of response from first and 50% from second.
                // Then it aborts both.
                // Unfortunatelly we don't know how much bytes remained in second response buffer.
                // Thus we can't just store the stream in Session and continue writing later.
                // Instead try to stay silent as stream exception doesn't realy screw anything
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// For an empty name this returns just "Plik", with no "attachment" prefix. User agents
        /// matching MSIE 7 or 8 get filename="url-path-encoded". All others get filename*=UTF-8''
        /// with a percent-encoded name, so "raport 1.pdf" gives attachment;
        /// filename*=UTF-8''raport%201.pdf.
        /// </summary>
        internal static string GetContentDicpositionHeaderValue(string a_fileName, HttpRequest a_request)
        {
            if (string.IsNullOrEmpty(a_fileName))
                return "Plik";

            var fileName = FilterBadCharacters(a_fileName);

            // IE7/8 fix
            fileName = a_request.UserAgent != null && Regex.IsMatch(a_request.UserAgent, @"MSIE ([7-8]{1,}[\.0-9]{0,})")
                ? "=\"" + HttpUtility.UrlPathEncode(fileName) + "\""
                : "*=UTF-8''" + Uri.EscapeDataString(fileName);

            return "attachment; filename" + fileName;
        }

        private void SetGzipStream(HttpContext context)
        {
        }
    }
}
