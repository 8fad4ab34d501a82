/*
 * Sends a file that was placed in session under its file name, taking that name from the last
 * segment of the request path. The entry is removed as it is read, so each stored file can be
 * fetched once; a repeated request finds nothing and writes no body here.
 */
#region Usings

using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Lists.Export;

#endregion

namespace RentaRel.BusinessPlatform.Forms.Web.Handlers
{
    public class SessionFileDownloadHandler : Download
    {
        /// <summary>
        /// The no-cache and nosniff headers are set before the lookup, so they go out even when no
        /// file is found.
        /// </summary>
        protected override void ProcessUserRequest(HttpContext context)
        {
            //This prevents IE from caching the file in its temp directory.
            context.Response.ExpiresAbsolute = DateTime.UtcNow.AddDays(-1.0);
            context.Response.Expires = -1500;
            context.Response.CacheControl = "private";
            context.Response.AddHeader("X-Content-Type-Options", "nosniff");
            string fileName = Path.GetFileName(context.Request.FilePath);
            FileDetails fileDetails = GetFileDetails(context.Session, fileName);
            if (fileDetails != null)
            {
                context.Response.Buffer = true;
                context.Response.Clear();
                context.Response.ContentEncoding = fileDetails.Encoding;
                context.Response.ContentType = fileDetails.MimeType;
                context.Response.AddHeader("content-disposition",
                    GetContentDicpositionHeaderValue(fileName, context.Request));
                context.Response.BinaryWrite(fileDetails.Content);
                context.Response.End();
            }
        }

        /// <summary>
        /// The key is removed even when its value is not a FileDetails; in that case null is
        /// returned and the entry is gone.
        /// </summary>
        private static FileDetails GetFileDetails(HttpSessionState session, string fileName)
        {
            FileDetails fileDetails = session[fileName] as FileDetails;
            session.Remove(fileName);
            return fileDetails;
        }
    }
}
