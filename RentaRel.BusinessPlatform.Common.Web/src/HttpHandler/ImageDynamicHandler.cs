/*
 * Serves images kept in the version server, named by a GUID file name in the last URL segment, and
 * caches only small ones server-side. RealPath returns null, so the file check fails and the
 * last-modified time always comes from the resource assembly.
 */
using System;
using System.Web;
using RentaRel.Framework;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Web.HttpHandler
{
    public class ImageDynamicHandler : BaseHandler
    {
        public override string RealPath
        {
            get { return null; }
        }

        public override bool CanAddToCache(HttpContext a_oContext, object a_oObj)
        {
            var imageContent = (byte[])a_oObj;
            // Uses integer division: content up to 21,503 bytes gives 20 or less and is cached,
            // while 21,504 bytes gives 21 and is not.
            if (imageContent.Length / 1024 > 20)
                return false;

            return true;
        }

        public override object Process(HttpContext context)
        {
            // For a segment such as <guid>.png the text before the last dot is parsed; a name
            // without a dot, or with a stem that is not a GUID, throws.
            string imageId = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
            var id = Guid.Parse(imageId.Substring(0, imageId.LastIndexOf('.')));

            RentaRel.VersionServer.IVersionServerContent versionServer = ObjectBuilder.GetInstance<RentaRel.VersionServer.IVersionServerContent>();
            return versionServer.GetValidContent<byte[]>(id);
	    }

        public override void SetContentType(HttpContext a_oContext)
        {
            string imageId = a_oContext.Request.Url.Segments[a_oContext.Request.Url.Segments.Length - 1];
            var ext = imageId.Substring(imageId.LastIndexOf('.') + 1);
            // The MIME type is looked up from the extension of the last segment, for example
            // image/png for .png.
            a_oContext.Response.ContentType = System.Web.MimeMapping.GetMimeMapping(imageId);
        }

        public override void Write(HttpContext a_oContext, object a_oObj)
        {
            a_oContext.Response.BinaryWrite((byte[])a_oObj);
        }
    }
}
