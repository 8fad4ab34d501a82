/*
 * Moves the server's last error into HttpContext.Items and reads it back, so the exception stays
 * reachable for the rest of the request after ClearError.
 */
using System;
using System.Web;
using RentaRel.Framework.Exceptions;

namespace RentaRel.BusinessPlatform.Web.Controls.ErrorInformer {
    internal static class HttpServerUtilityExtensions {
        private static readonly string LastErrorKey = "_LastErrorKey_";

        internal static void StoreLastError(this HttpServerUtility server)
        {
            HttpContext.Current.Items[LastErrorKey] = server.GetLastError();
            // Once cleared, ASP.NET no longer treats the error as unhandled; the copy in Items
            // lasts only for this request.
            server.ClearError();
        }
        internal static Exception GetStoredOrLastError(this HttpServerUtility server) {
            // Falls back to GetLastError when nothing of type Exception was stored.
            return (HttpContext.Current.Items[LastErrorKey] as Exception) ?? server.GetLastError();
        }
    }

}
