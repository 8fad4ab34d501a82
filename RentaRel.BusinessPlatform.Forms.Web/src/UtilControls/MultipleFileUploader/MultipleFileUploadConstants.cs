/*
 * String constants for the multiple file uploader, grouped by use: brace-delimited placeholders,
 * command names, handler endpoint and request keys, HTTP header names, HTML tag names, MIME types
 * and an encoding name. Defining them once keeps every user of a value spelling it the same way.
 */
using RentaRel.BusinessPlatform.Application.Contracts;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader
{
    internal static class MultipleFileUploadConstants
    {
        internal const string InstanceId = "InstanceId";

        internal static class Common
        {
            internal const string File = "{file}";
            internal const string Extensions = "{extensions}";
            internal const string SizeLimit = "{sizeLimit}";
            internal const string MinSizeLimit = "{minSizeLimit}";
            /// <summary>
            /// Unlike the const members, NoName is a static field read from Localization.NoName
            /// once, when Common is first initialized, so later changes to that value are not
            /// picked up here.
            /// </summary>
            internal static string NoName = Localization.NoName;
        }

        internal static class Commands
        {
            internal const string Remove = "RemoveItem";
            internal const string Upload = "UploadFile";
            internal const string Download = "DownloadFile";
            internal const string Preview = "PreviewFile";
        }

        internal static class Control
        {
            internal const string LoadedFiles = "LoadedFiles";
        }

        internal static class Encodings
        {
            internal const string Windows1250 = "windows-1250";
        }

        internal static class Handler
        {
            /// <summary>
            /// The handler endpoint name, kept together with the request keys and cache header
            /// value listed below it.
            /// </summary>
            internal const string Url = "MultipleFileUpload.ashx";
            internal const string FileKey = "qqfile";
            internal const string Command = "Command";
            internal const string ControlId = "ControlId";
            internal const string FileId = "FileId";
            internal const string NoCache = "no-cache";
        }

        internal static class Headers
        {
            internal const string ContentDisposition = "Content-Disposition";
            internal const string ContentLength = "Content-Length";
            internal const string XFileName = "X-File-Name";
        }

        internal static class HtmlTags
        {
            internal const string Image = "img";
            internal const string Iframe = "iframe";
            internal const string NoScript = "noscript";
        }

        internal static class MimeTypes
        {
            internal const string Json = "application/json";
            internal const string TextPlain = "text/plain";
            internal const string ApplicationPdf = "application/pdf";
            /// <summary>
            /// A prefix rather than a full MIME type; it matches types such as "image/png" only
            /// through a starts-with comparison.
            /// </summary>
            internal const string ImagePrefix = "image/";
            internal const string OctetStream = "application/octet-stream";
        }
    }
}
