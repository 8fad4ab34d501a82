/*
 * Answers the file upload control's requests for one form instance: uploading, removing,
 * downloading and previewing attachments. The command and its arguments come from an encrypted
 * query string, and the instance id is decoded from the raw URL. Uploads are checked against
 * limits kept in session under that instance id and are then stored in the form cache. Downloads
 * read the form cache first and otherwise the data element named by the session data. A non-null
 * result is written as JSON, while a successful download or preview returns null and writes the
 * file bytes instead.
 */
#region Usings
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc.Security;
using RentaRel.BusinessPlatform.Application.Contracts;
using System.Web.UI;
#endregion
namespace RentaRel.BusinessPlatform.Forms.Web.Handlers
{
    /// <summary>
    /// Obsługuje wszystkie załączniki wysłane za pomocą <see cref="MultipleFileUploader"/>
    /// </summary>
    public class MultipleFileUploadHandler : AuthenticatedHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        /// <summary>
        /// Dispatches on the decrypted Command value; an unknown or missing command leaves response
        /// null, so no body is written. An exception from any command is logged and turned into a
        /// result carrying its message, so a failing command still answers with a result object.
        /// </summary>
        protected override void ProcessUserRequest(HttpContext context)
        {
            context.Response.Clear();
            MultipleFileUploaderResult response = null;
            try
            {
                var decodedUrl = UrlEncryptor.DecryptQueryString(context.Request.RawUrl);
                switch (decodedUrl["Command"])
                {
                    case "RemoveItem":
                        response = RemoveFile(decodedUrl);
                        break;
                    case "UploadFile":
                        response = UploadFile(context);
                        break;
                    case "DownloadFile":
                        response = DownloadFile(context, decodedUrl);
                        break;
                    case "PreviewFile":
                        response = PreviewFile(context, decodedUrl);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(FormsWeb.WystapilWyjatekPodczasObslugiZapytania, ex);
                response = new MultipleFileUploaderResult { Message = ex.Message };
            }
            if (response != null)
            {
                // Success depends only on Message. An upload that SaveFile accepted has a null
                // message and gets Success true; any message, including the one UploadFile sets
                // alongside Success false, gives false.
                response.Success = response.Message == null;
                context.Response.ContentType = GetContentType(context);
                context.Response.ContentEncoding = Encoding.Default;
                context.Response.Write(JsonConvert.SerializeObject(response));
            }

            // Flushing before CompleteRequest and End sends whatever was written, including binary
            // content from a download, before the request ends.
            context.Response.Flush();
            HttpContext.Current.ApplicationInstance.CompleteRequest();
            context.Response.End();
        }

        /// <summary>
        /// Wysyła plik w odpowiedzi na żądanie
        /// </summary>
        private static MultipleFileUploaderResult DownloadFile(HttpContext a_context, NameValueCollection a_decodedUrl,
            bool a_isPreview = false)
        {
            // Returns null once the file bytes are written, so ProcessUserRequest adds no JSON
            // after them; the result is returned only when a message explains the failure.
            MultipleFileUploaderResult result = new MultipleFileUploaderResult();

            string fileId = a_decodedUrl["FileId"];
            if (!String.IsNullOrEmpty(fileId))
            {
                // A malformed FileId makes this constructor throw FormatException, which
                // ProcessUserRequest catches and reports as the message.
                Guid guidFileId = new Guid(fileId);
                Guid instanceId = GetInstanceId(a_context.Request.RawUrl);
                if (instanceId != Guid.Empty)
                {
                    string fileName;
                    byte[] content = FileData(a_context, guidFileId, instanceId, result, out fileName);

                    // FileData sets a message when the session data or the file entry is missing.
                    // If it found the source but got no content or no name, there is no message,
                    // null is returned and the response stays empty.
                    if (fileName == null || content == null)
                        return string.IsNullOrEmpty(result.Message) ? null : result;

                    // An absolute expiry a day in the past and Expires of -1500 minutes mark the
                    // response as already stale. Clear then drops anything buffered before the
                    // file is written.
                    a_context.Response.ExpiresAbsolute = DateTime.UtcNow.AddDays(-1d);
                    a_context.Response.Expires = -1500;
                    a_context.Response.CacheControl = "no-cache";
                    a_context.Response.Clear();

                    if (a_isPreview)
                    {
                        string mime = MultipleFileUploaderHelper.GetMimeType(content);

                        // TIFF content is converted to JPEG and its MIME type sniffed again, so
                        // ContentType describes the converted bytes rather than the stored ones.
                        if (mime == "image/tiff")
                        {
                            content = MultipleFileUploaderHelper.ConvertTiffToJpeg(content);
                            mime = MultipleFileUploaderHelper.GetMimeType(content);
                        }

                        Encoding encoding = System.Text.Encoding.GetEncoding("windows-1250");
                        a_context.Response.ContentType = mime;
                        a_context.Response.ContentEncoding = encoding;
                        a_context.Response.HeaderEncoding = encoding;
                        a_context.Response.Charset = encoding.WebName;
                        a_context.Response.AddHeader("Content-Length", content.Length.ToString());
                    }
                    else
                    {
                        // Plain downloads go out as a generic binary type, with a
                        // Content-Disposition header built from the stored file name and the
                        // request.
                        a_context.Response.Buffer = true;
                        a_context.Response.ContentType = "application/octet-stream";
                        a_context.Response.AddHeader("Content-Disposition", Download.GetContentDicpositionHeaderValue(fileName, a_context.Request));
                    }

                    a_context.Response.BinaryWrite(content);
                    GC.Collect();
                }
                else
                {
                    result.Message = Localization.InvalidDataInQuery;
                }
            }
            else
            {
                result.Message = Localization.FileIdIsRequired;
            }

            return string.IsNullOrEmpty(result.Message) ? null : result;
        }

        private static MultipleFileUploaderResult PreviewFile(HttpContext a_context, NameValueCollection a_decodedUrl)
        {
            return DownloadFile(a_context, a_decodedUrl, true);
        }

        /// <summary>
        /// Two upload forms are accepted: a raw body named by the X-File-Name header, or a
        /// multipart field called qqfile. The header is tested first, so it wins if both are
        /// present. On success SaveFile fills result.FileInfo and its null message becomes Success
        /// true.
        /// </summary>
        private static MultipleFileUploaderResult UploadFile(HttpContext a_context)
        {
            MultipleFileUploaderResult result = new MultipleFileUploaderResult();
            if (a_context.Request.Headers["X-File-Name"] != null)
            {
                result.Message = SaveRawFile(a_context, result.FileInfo);
            }

            else if (a_context.Request.Files["qqfile"] != null)
            {
                result.Message = SavePostedFile(a_context, result.FileInfo);
            }

            else
            {
                result.Message = Localization.FileCannotBeSent;
                result.Success = false;
            }

            return result;
        }

        /// <summary>
        /// Missing or non-GUID ControlId or InstanceId values are ignored; the same Empty result
        /// comes back whether or not a file was deleted from the instance's form cache.
        /// </summary>
        private static MultipleFileUploaderResult RemoveFile(NameValueCollection a_decodedUrl)
        {
            string sControlId = a_decodedUrl["ControlId"];
            string sInstanceId = a_decodedUrl["InstanceId"];
            if (sControlId == null || sInstanceId == null)
                return MultipleFileUploaderResult.Empty;
            Guid gControlId;
            Guid gInstanceId;
            if (Guid.TryParse(sControlId, out gControlId) && Guid.TryParse(sInstanceId, out gInstanceId))
            {
                var formCache = FormCache.GetCache(gInstanceId);
                formCache.DeleteFile(gControlId);
            }

            return MultipleFileUploaderResult.Empty;
        }

        private static string SavePostedFile(HttpContext a_context, MultipleFileUploaderInfo a_fileInfo)
        {
            HttpPostedFile file = a_context.Request.Files["qqfile"];
            if (file == null)
                throw new FileNotFoundException(FormsWeb.PlikNieZostalPrzeslany);
            return SaveFile(a_context, a_fileInfo, file.FileName, file.ContentLength, file.InputStream);
        }

        private static string SaveRawFile(HttpContext a_context, MultipleFileUploaderInfo a_fileInfo)
        {
            // The header value is URL-decoded to recover the name, and the whole request body
            // length is taken as the file size.
            string sFileName = HttpUtility.UrlDecode(a_context.Request.Headers["X-File-Name"]);
            return SaveFile(a_context, a_fileInfo, sFileName, a_context.Request.ContentLength,
                a_context.Request.InputStream);
        }

        /// <summary>
        /// Sniffs the MIME type from up to the first 4096 bytes, then rewinds to the start so
        /// FormCache.AddFile later stores the file from its first byte; this needs a seekable
        /// stream.
        /// </summary>
        private static String GetFileContentType(Stream a_inputStream)
        {
            byte[] buffer = new byte[4096];
            a_inputStream.Read(buffer, 0, buffer.Length);
            a_inputStream.Seek(0, SeekOrigin.Begin);
            return RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader.MultipleFileUploaderHelper.GetMimeType(buffer);
        }

        /// <summary>
        /// Checks run in order and the first failure returns a localized message; a null return
        /// means the file was stored. Malformed file names throw instead of returning a message.
        /// </summary>
        private static string SaveFile(HttpContext a_context, MultipleFileUploaderInfo a_fileInfo, string a_fileName,
            int a_contentLength, Stream a_inputStream)
        {
            string filename;
            try
            {
                // GetFileName drops directory parts, so C:\docs\a.pdf is stored as a.pdf. An
                // ArgumentException raised here is rethrown with the localized bad-name message.
                filename = Path.GetFileName(a_fileName);
            }
            catch (ArgumentException ex)
            {
                throw new ArgumentException(FormsWeb.BadFilename, ex);
            }

            if (!IsFileNameValid(filename))
                throw new ArgumentException(FormsWeb.BadFilename);

            Guid instanceId = GetInstanceId(a_context.Request.RawUrl);
            if (instanceId == Guid.Empty)
                return Localization.Error + " " + Localization.InvalidDataInQuery;
            // Size and extension limits come from session data stored under the instance id
            // string; without that data nothing can be checked, so the upload is refused.
            MultipleFileUploaderSessionData sessionData = a_context.Session[instanceId.ToString()] as MultipleFileUploaderSessionData;
            if (sessionData == null)
                return Localization.FailedToGatherControlDatasourceInformation;

            // A MaxFileSize of zero or less means no limit. With 1048576, a declared length of
            // 2000000 bytes is rejected; the check uses the declared length, not a count of the
            // bytes read.
            if (sessionData.MaxFileSize > 0 && a_contentLength > sessionData.MaxFileSize)
                return string.Format(Localization.FileSizeExceedesTheLimit0, sessionData.MaxFileSize);

            // The extension is taken from the original name, lower-cased and without the dot, so
            // Report.PDF gives pdf. A name with no extension is not rejected by the allowed-list
            // check.
            string fileExtension = Path.GetExtension(a_fileName)?.TrimStart('.').ToLower();
            if (!string.IsNullOrEmpty(sessionData.FileExtensions))
            {
                var allowedExtensions = sessionData.FileExtensions.ToLower().Split(FormsPredefined.ExtensionsSeperator);
                if (allowedExtensions.Length > 0 && !string.IsNullOrEmpty(fileExtension) &&
                    allowedExtensions.All(extension => extension != fileExtension))
                    return Localization.FileExtensionIsNotAllowed;
            }

            string mimeType;
            string message;

            // ValidateFile may report the MIME type itself; the stream is sniffed only when it
            // leaves the type null.
            if (!MultipleFileUploaderHelper.ValidateFile(a_inputStream, fileExtension, out mimeType, out message))
            {
                return message;
            }

            if (mimeType == null)
            {
                mimeType = GetFileContentType(a_inputStream);
            }

            // The info is filled before the stream goes into the form cache under the info's Id
            // and the stripped name. FileData later looks files up in that cache by the same id.
            a_fileInfo.IsFromCache = true;
            a_fileInfo.FileSize = a_contentLength;
            a_fileInfo.MimeType = mimeType;
            a_fileInfo.InstanceId = instanceId;
            a_fileInfo.Picture = MultipleFileUploaderHelper.GetPicture(a_fileName);
            a_fileInfo.PreviewTag = MultipleFileUploaderHelper.GetPreviewTag(mimeType);
            a_fileInfo.SetLinks(instanceId);
            FormCache.AddFile(instanceId, a_fileInfo.Id, filename, a_inputStream);
            return null;
        }

        internal static bool IsFileNameValid(string a_fileName)
        {
            return !String.IsNullOrEmpty(a_fileName) && (a_fileName.IndexOfAny(Path.GetInvalidFileNameChars()) == -1);
        }

        /// <summary>
        /// Clients whose user agent contains MSIE get the JSON body labelled text/plain; all others
        /// get application/json.
        /// </summary>
        private static string GetContentType(HttpContext a_context)
        {
            return a_context.Request.UserAgent != null && a_context.Request.UserAgent.Contains("MSIE")
                ? "text/plain"
                : "application/json";
        }

        /// <summary>
        /// Callers treat Guid.Empty as a URL without a usable instance id.
        /// </summary>
        private static Guid GetInstanceId(string a_url)
        {
            return MultipleFileUploaderHelper.DecodeUrl(a_url);
        }

        /// <summary>
        /// New uploads are found in the form cache; otherwise the file is read from the data source
        /// recorded in session for the instance. Failures are reported through a_result.Message
        /// together with a null return.
        /// </summary>
        private static byte[] FileData(HttpContext a_context, Guid a_id, Guid a_instanceId,
            MultipleFileUploaderResult a_result, out string a_fileName)
        {
            a_fileName = null;
            byte[] fileContent = null;
            TempFileInfo fileInfo = FormCache.GetCache(a_instanceId).GetFile(a_id);
            if (fileInfo != null && fileInfo.HasData)
            {
                fileContent = fileInfo.FileData;
                a_fileName = fileInfo.FileName;
            }
            else
            {
                MultipleFileUploaderSessionData sessionData =
                    a_context.Session[a_instanceId.ToString()] as MultipleFileUploaderSessionData;
                if (sessionData != null)
                {
                    // SingleOrDefault throws if two loaded files share the id; a missing id gives
                    // the FileNotFound message.
                    MultipleFileItem file = sessionData.LoadedFiles.SingleOrDefault(item => item.FileId == a_id);
                    if (file != null)
                    {
                        // Backward compatibility for old path from UI
                        if (sessionData.FilePath.Contains('\\') || sessionData.FileNamePath.Contains('\\'))
                        {
                            // Backslash paths are rewritten to dotted form, and the list data
                            // source is prefixed with the entity name. For example
                            // Order\Files\Content becomes Order.Files.Content. The rewritten paths
                            // hold no backslash, so this session object is not prefixed a second
                            // time.
                            var entityInfo = RentaRel.Framework.Data.DataContext.Current().GetEntityInfo(sessionData.StructureId);
                            sessionData.ListDataSource = entityInfo.Name + '.' + sessionData.ListDataSource;
                            sessionData.FilePath = sessionData.FilePath.Replace('\\', '.');
                            sessionData.FileNamePath = sessionData.FileNamePath.Replace('\\', '.');
                        }

                        archITekt.Core.Data.IDataElement dataElement = DmHelper.GetDataElement(sessionData.StructureId,
                            sessionData.ListDataSource, file.ElementId);
                        // Only the last dotted segment of each path names the property read from
                        // the element; a null element leaves both content and name null.
                        fileContent = (byte[])dataElement?.Get(GetLastPartOfPath(sessionData.FilePath));
                        a_fileName = (string)dataElement?.Get(GetLastPartOfPath(sessionData.FileNamePath));
                    }
                    else
                    {
                        a_result.Message = Localization.FileNotFound;
                    }
                }
                else
                {
                    a_result.Message = Localization.FailedToGatherControlDatasourceInformation;
                }
            }

            return fileContent;
        }

        /// <summary>
        /// Returns the text after the last dot: A.B.Content gives Content, and a path without dots
        /// is returned whole.
        /// </summary>
        private static string GetLastPartOfPath(string originalPath)
        {
            return originalPath.Split(new[] {'.'}).Last();
        }
    }
}
