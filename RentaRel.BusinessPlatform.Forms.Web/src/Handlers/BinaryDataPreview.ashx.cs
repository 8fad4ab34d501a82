/*
 * Serves an inline preview of a file stored as bytes in a data element. It decrypts the query,
 * loads the element (or builds a new one when ElementId is 0), and reads the byte array at the
 * BlobDataSource path. With img=true it first returns a small HTML page whose image points back
 * here, so the browser makes a second request for the bytes. The content type comes from the name
 * at the end of the request path. Empty types and listed unsupported types get a warning page, XML
 * is sent as plain text, and TIFFs are flattened by ConvertTiffToImage before being written. Each
 * helper that writes output calls Response.End, which stops the request, so nothing after those
 * calls runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Web.Security;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.Framework.Log;
using RentaRel.Framework.Mvc.Security;

namespace RentaRel.BusinessPlatform.Forms.Web.Handlers
{
    /// <summary>
    /// Handler pokazujący podgląd pliku wstawionego do bazy binarnie zakodowanego 
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class BinaryDataPreview : AuthenticatedHttpHandler
    {
        protected override void ProcessUserRequest(HttpContext context)
        {
            // Every parameter below is read from the decrypted query, so a client cannot add or
            // change them without the encryption used by UrlEncryptor.
            var query = UrlEncryptor.DecryptQueryString(context.Request.Url.PathAndQuery);

            #region Id elementu

            // A missing ElementId ends the request with an empty response, while a value that is
            // not an integer makes int.Parse throw.
            var id = query["ElementId"] != null ? int.Parse(query["ElementId"]) : -1;
            //Brak parametru ElementId
            if (id == -1)
                return;

            #endregion

            #region Element

            var structureId = new Guid(query["StructureId"]);
            // Id 0 builds a new element for the structure instead of loading one, so an unsaved
            // form can still be previewed. A missing or malformed StructureId makes the Guid
            // constructor throw.
            var element = id == 0 ? DmHelper.CreateDataElement(structureId) : DmHelper.GetDataElement(structureId, id);

            #endregion

            #region Warunki wstepne

            // With img=true, the handler writes an HTML page whose img tag points back to this
            // same address, its query without the flag and encrypted again. Response.End stops
            // processing here, so the second request streams the bytes.
            if(query["img"] == "true")
            {
                // Removing the flag means the second request goes past this branch and streams the
                // bytes instead of returning the HTML page again.
                query.Remove("img");
                ReturnImage(context, (context.Request.Url.AbsolutePath + "?" + query).EncryptUrl());
            }

            // This point is reached only when no img page was written, because Response.End has
            // already stopped the request in that case.
            if (null == element)
                return;

            // Backslashes in the field path become dots, so "Section\Blob" is looked up as
            // "Section.Blob". BlobDataSource must be present. A value that is not a byte array
            // becomes null and is handled below.
            var data = element.Get(query["BlobDataSource"].Replace('\\', '.')) as byte[];
            // The MIME type and TIFF handling depend on the last segment of the request path, not
            // on the stored bytes.
            var filename = Path.GetFileName(context.Request.Url.LocalPath);

            if(null == data)
            {
                // A message is shown instead of an empty response when the element has no bytes
                // under that path.
                ReturnNoFileInfo(context);
                return;
            }
            var responseContentType = MimeMapping.GetMimeMapping(filename); 

            #endregion

            // The list is checked both against the file extension and as substrings of the MIME
            // type, so "image/svg+xml" is rejected because it contains "svg".
            if (string.IsNullOrEmpty(responseContentType) 
                || NotSupportedExtension.Contains(Path.GetExtension(filename))
                || NotSupportedExtension.Any(x=> responseContentType.Contains(x))
            )
            {
                ReturnUnsuportedFormatInfo(context);
                return;
            }
            else
            {
                if (responseContentType == "text/xml")
                {
                    responseContentType = "text/plain"; //nadpisanie bo dla XML'ów wysypuje się podgląd Chrome'a
                }

                var extension = Path.GetExtension(filename);
                // The comparison is lowercased, so ".TIF" and ".Tiff" are also converted.
                if(extension.ToLower() == ".tiff" || extension.ToLower() == ".tif")
                {
                    try
                    {
                        // The content type is switched to JPEG only if conversion succeeds. Any
                        // GDI+ failure, including a TIFF with no frames, which gives a zero-sized
                        // bitmap, is logged and turned into the error page.
                        data = this.ConvertTiffToImage(data);
                        responseContentType = "image/jpeg";
                    }
                    catch (Exception exception)
                    {
                        Logger.LogError(FormsWeb.WystapilBladPodczasPrzetwarzaniaObrazkaTIFF, exception);
                        ReturnError(context);
                        return;
                    }
                }

                ReturnFile(context, data, responseContentType);
            }
        }

        /// <summary>
        /// Combines every TIFF page into one image by stacking the pages top to bottom. The width
        /// is the widest page and the height is the sum of all heights. For example, pages of
        /// 800x600 and 1000x500 give a 1000x1100 canvas, with the second page drawn at y=600.
        /// </summary>
        private byte[] ConvertTiffToImage(byte[] a_tiff)
        {
            var list = new List<Image>();

            var height = 0;
            var width = 0;

            using (var msi = new MemoryStream(a_tiff))
            {
                using (var tiff = Image.FromStream(msi))
                {
                    // Only the first frame dimension is used to count and select pages.
                    var frameDimension = new FrameDimension(tiff.FrameDimensionsList[0]);
                    
                    // Gets the number of pages from the tiff image (if multipage) 
                    var frameNum = tiff.GetFrameCount(frameDimension);

                    for (var frame = 0; frame < frameNum; frame++)
                    {
                        tiff.SelectActiveFrame(frameDimension, frame);

                        // Each page is copied into its own Bitmap, so the copies stay usable after
                        // the source image and stream are disposed.
                        var temporaryList = new Bitmap(tiff);
                        height += temporaryList.Height;
                        if (width < temporaryList.Width)
                        {
                            width = temporaryList.Width;
                        }
                        list.Add(temporaryList);
                    }
                }
            }

            byte[] resultImage;

            using (var bitmap = new Bitmap(width, height))
            {
                using (Graphics canvas = Graphics.FromImage(bitmap))
                {
                    var verticalOffset = 0;
                    foreach (var image in list)
                    {
                        // Pages are drawn at x=0 at their own size, so pages narrower than the
                        // widest one leave an empty strip on the right.
                        canvas.DrawImage(image, 0, verticalOffset, image.Width, image.Height);
                        verticalOffset = image.Height + verticalOffset;
                    }
                }

                // Convert your image to byte[]
                var converter = new ImageConverter();
                resultImage = (byte[])converter.ConvertTo(bitmap, typeof(byte[]));
            }

            return resultImage;
        }

        #region Nie wspierane rozszerzenia typów plików 
        /// <summary>
        /// Entries are compared with the extension from Path.GetExtension and searched for inside
        /// the MIME type string.
        /// </summary>
        protected virtual List<string> NotSupportedExtension { get; private set; } = new List<string>(new[] { "svg"});
        #endregion

        #region Wysłanie informacji o nie obsługiwanym rodzaju pliku do klienta

        /// <summary>
        /// Wysłanie do klienta informacji, że obrazek nie może być wyświetlony z powodu nieobsługiwanego formatu pliku
        /// </summary>
        /// <param name="a_context">Kontekst żądania HTTP</param>
        private static void ReturnUnsuportedFormatInfo(HttpContext a_context)
        {
            a_context.Response.Write("<body style=\"background:#ffffff\">");
            a_context.Response.Write(string.Format("<table cellspacing=\"0\" cellpadding=\"0\"><tr><td class=\"CSS_Warning\">{0}</TD></TR></TABLE>", Localization.DocumentPreviewImpossibleFormatIsNotSupported));
            a_context.Response.End();
        }

        /// <summary>
        /// Wysłanie do klienta informacji, że obrazek nie istnieje
        /// </summary>
        /// <param name="a_context">Kontekst żądania HTTP</param>
        private static void ReturnNoFileInfo(HttpContext a_context)
        {
            // EmptyText is read from the unencrypted request collections and HTML-encoded before
            // output. When it is absent, the localized default text is used.
            var message = a_context.Request["EmptyText"];
            message = string.IsNullOrEmpty(message) ? FormsWeb.BrakDokumentuDoPodgadu : HttpUtility.HtmlEncode(message);

            a_context.Response.Write("<body style=\"background:#ffffff\">");
            a_context.Response.Write(string.Format("<table cellspacing=\"0\" cellpadding=\"0\"><tr><td class=\"CSS_Info\">{0}</TD></TR></TABLE>", message));
            a_context.Response.End();
        }

        /// <summary>
        /// Wysłanie do klienta informacji o błędzie podczas generowania podglądu pliku
        /// </summary>
        /// <param name="a_context">Kontekst żądania HTTP</param>
        private static void ReturnError(HttpContext a_context)
        {
            a_context.Response.Write("<body style=\"background:#ffffff\">");
            a_context.Response.Write(string.Format("<table cellspacing=\"0\" cellpadding=\"0\"><tr><td class=\"CSS_Warning\">{0}</TD></TR></TABLE>", FormsWeb.BladPodczasGenerowaniaPodgladuPliku));
            a_context.Response.End();
        }
        #endregion

        #region Przeslanie zawartości pliku do klienta

        /// <summary>
        /// The URL is attribute-encoded because it is placed inside the src attribute. The image is
        /// scaled down to fit the page width.
        /// </summary>
        private static void ReturnImage(HttpContext a_context, string a_file)
        {
            a_context.Response.Write("<body>");
            a_context.Response.Write(string.Format("<img style='max-width:100%; height:auto' src=\"{0}\"/>", HttpUtility.HtmlAttributeEncode(a_file)));
            a_context.Response.End();
        }

        /// <summary>
        /// The raw bytes are sent with the given content type and no content-disposition header, so
        /// the browser shows the file inline.
        /// </summary>
        private static void ReturnFile(HttpContext a_context, byte[] a_file, string a_contentType)
        {
            a_context.Response.ContentType = a_contentType;
            a_context.Response.BinaryWrite(a_file);
            a_context.Response.End();
        }
        #endregion
    }
}
