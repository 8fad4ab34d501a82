/*
 * Helper routines for the multiple-file uploader: picking icons and preview element names for
 * files, building encrypted handler links that carry a command, file id and instance id, checking
 * that an uploaded stream's detected format matches its extension, and turning a multi-page TIFF
 * into one JPEG. EncodeUrl and DecodeUrl share the InstanceId query key, so an instance id
 * round-trips through UrlEncryptor. The TIFF conversion splits the image into bitmap frames,
 * stacks them vertically and encodes the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using FileSignatures;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Common.Extensions;
using RentaRel.Framework.Mvc.Security;
using SystemImage = System.Drawing.Image;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader
{
    internal static class MultipleFileUploaderHelper
    {
        internal static string GetMimeType(byte[] fileData)
        {
            return fileData.GetMimeType("text/plain");
        }

        internal static string GetPicture(string a_fileName)
        {
            // The name is lowercased before the extension is taken, and the leading dot is then
            // stripped, so "Report.PDF" becomes "pdf" and maps to FileTypes/PDF.png; a missing or
            // unlisted extension gives the unknown icon.
            var extension = Path.GetExtension(a_fileName.ToLower());
            if (string.IsNullOrEmpty(extension))
            {
                return "FileTypes/unknown.png";
            }

            switch (extension.TrimStart('.'))
            {
                case "js":
                    return "FileTypes/JS.png";
                case "bmp":
                    return "FileTypes/BMP.png";
                case "mp3":
                    return "FileTypes/MP3.png";
                case "pdf":
                    return "FileTypes/PDF.png";
                case "png":
                    return "FileTypes/PNG.png";
                case "gif":
                    return "FileTypes/GIF.png";
                case "ppt":
                    return "FileTypes/PPT.png";
                case "txt":
                    return "FileTypes/TXT.png";
                case "pptx":
                    return "FileTypes/PPTX.png";
                case "xls":
                    return "FileTypes/XLS.png";
                case "xlsx":
                    return "FileTypes/XLSX.png";
                case "doc":
                    return "FileTypes/DOC.png";
                case "docx":
                    return "FileTypes/DOCX.png";
                case "jpg":
                case "jpeg":
                    return "FileTypes/JPEG.png";
                case "tif":
                case "tiff":
                    return "FileTypes/TIFF.png";
                default:
                    return "FileTypes/unknown.png";
            }
        } // Get Picture

        /// <summary>
        /// Returns img for any image media type, iframe for PDF and plain text, and null otherwise;
        /// a null tag later stops SetLinks from building a preview link.
        /// </summary>
        internal static string GetPreviewTag(string a_mimeType)
        {
            if (a_mimeType.Substring(0, 6) == "image/")
            {
                return "img";
            }

            if (a_mimeType == "application/pdf" || a_mimeType == "text/plain")
            {
                return "iframe";
            }

            return null;
        }

        internal static string GetLink(string a_command, System.Guid? a_instanceId = null, System.Guid? a_id = null)
        {
            // For command DownloadFile, the plain link reads
            // MultipleFileUpload.ashx?Command=DownloadFile&FileId=<id>&InstanceId=<instance>, and
            // the whole string is then encrypted.
            var builder = new StringBuilder().AppendFormat("{0}?{1}={2}", "MultipleFileUpload.ashx", "Command", a_command);

            // FileId is left out when absent or equal to Guid.Empty, while InstanceId is added
            // whenever it has a value, empty or not.
            if (a_id.HasValue && a_id.Value != System.Guid.Empty)
            {
                builder.AppendFormat("&{0}={1}", "FileId", a_id.Value);
            }

            if (a_instanceId.HasValue)
            {
                builder.AppendFormat("&{0}={1}", "InstanceId", a_instanceId);
            }

            return UrlEncryptor.EncryptUrl(builder.ToString());
        }

        internal static string EncodeUrl(System.Guid a_instanceId)
        {
            return GetLink("UploadFile", a_instanceId);
        }

        internal static System.Guid DecodeUrl(string a_url)
        {
            // Returns Guid.Empty when decryption yields no query string.
            var queryString = UrlEncryptor.DecryptQueryString(a_url);
            if (queryString != null)
            {
                return new System.Guid(queryString["InstanceId"]);
            }

            return System.Guid.Empty;
        }

        internal static byte[] ConvertTiffToJpeg(byte[] tiffContent)
        {
            var frames = GetTiffFrames(tiffContent);
            try
            {
                // Frames are stacked top to bottom: frames of 800x600 and 1000x400 give a
                // 1000x1000 bitmap, with the second frame drawn at y = 600.
                var height = frames.Sum(img => img.Height);

                using (var tiffFile = new Bitmap(frames.Max(img => img.Width), height))
                {
                    void DrawImages()
                    {
                        // The Graphics object is disposed at the end of DrawImages, before the
                        // bitmap is encoded.
                        using (var graphics = Graphics.FromImage(tiffFile))
                        {
                            graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                            var y = 0;

                            foreach (var image in frames)
                            {
                                graphics.DrawImage(image, new Point(0, y));
                                y += image.Height;
                            }

                            graphics.Save();
                        }
                    }

                    DrawImages();

                    using (var jpegFile = new MemoryStream())
                    {
                        // Encodes as JPEG at quality 50, using the encoder found by
                        // GetImageCodecInfo.
                        using (var encoderParameters = new EncoderParameters(1) { Param = { [0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 50L) } })
                        {
                            tiffFile.Save(jpegFile, GetImageCodecInfo(ImageFormat.Jpeg), encoderParameters);
                            return jpegFile.ToArray();
                        }
                    }
                }
            }
            finally
            {
                // This method owns the frames from GetTiffFrames and disposes them whether or not
                // encoding succeeds.
                foreach (var frame in frames)
                {
                    frame.Dispose();
                }
            }
        }

        internal static bool ValidateFile(Stream fileContent, string expectedExtension, out string contentType, out string validationMessage)
        {
            contentType = null;
            validationMessage = null;

            try
            {
                // The format is detected from the stream's content, not from the file name.
                var fileFormatByStream = (new FileFormatInspector()).DetermineFileFormat(fileContent);

                if (fileFormatByStream != null && fileFormatByStream.MediaType != "application/octet-stream")
                {
                    contentType = fileFormatByStream.MediaType;
                    // A recognized format whose extension differs from expectedExtension fails;
                    // the check is an exact string inequality.
                    if (fileFormatByStream.Extension != expectedExtension)
                    {
                        validationMessage = Localization.FileContentAndExtensionDoesNotMatch;
                        return false;
                    }
                }
                else
                {
                    // An unrecognized format, or one reported as application/octet-stream, sets a
                    // message but still returns true, with contentType left null.
                    validationMessage = Localization.UnknownFileType;
                }
            }
            catch
            {
                // Any exception during detection is reported as a corrupted file and returns
                // false.
                validationMessage = Localization.FileIsCorrupted;
                return false;
            }

            return true;
        }

        private static ImageCodecInfo GetImageCodecInfo(ImageFormat format)
        {
            // Returns null when no installed encoder matches the format's Guid.
            return ImageCodecInfo.GetImageEncoders().SingleOrDefault(ie => ie.FormatID == format.Guid);
        }

        private static IList<SystemImage> GetTiffFrames(byte[] tiffContent)
        {
            var frames = new List<SystemImage>();
            using (var ms = new MemoryStream(tiffContent))
            {
                using (var imageReader = SystemImage.FromStream(ms))
                {
                    // Only the first frame dimension is used to count and select pages.
                    var frameDimension = new FrameDimension(imageReader.FrameDimensionsList[0]);
                    var noOfPages = imageReader.GetFrameCount(frameDimension);

                    for (var i = 0; i < noOfPages; i++)
                    {
                        imageReader.SelectActiveFrame(frameDimension, i);
                        // Each page is copied into a new Bitmap so the frames stay usable after
                        // the stream and reader are disposed; the caller must dispose them.
                        frames.Add(new Bitmap(imageReader));
                    }
                }
            }

            return frames;
        }
    }
}
