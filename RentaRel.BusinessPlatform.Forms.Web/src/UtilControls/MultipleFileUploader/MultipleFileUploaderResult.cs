/*
 * JSON reply to an upload request holding a success flag, a message and file info; a new result
 * starts as successful, with a fresh file info that carries a new Id.
 */
using Newtonsoft.Json;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader
{
    public class MultipleFileUploaderResult
    {
        /// <summary>
        /// Empty is a single instance created once, so every user of it shares the same object.
        /// </summary>
        public static MultipleFileUploaderResult Empty = new MultipleFileUploaderResult();

        [JsonProperty("s")]
        public bool Success { get; set; }

        [JsonProperty("m")]
        public string Message { get; set; }

        [JsonProperty("fI")]
        public MultipleFileUploaderInfo FileInfo { get; set; }

        public MultipleFileUploaderResult()
        {
            Success = true;
            FileInfo = new MultipleFileUploaderInfo();
        }
    }
}
