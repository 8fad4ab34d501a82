/*
 * Describes one uploaded file for the client and serializes it to JSON with short property names;
 * InstanceId is kept out of the JSON. Each instance gets a fresh Id, and SetLinks turns that Id
 * plus an instance id into encrypted download and preview links.
 */
using System;
using Newtonsoft.Json;

namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.MultipleFileUploader
{
    public class MultipleFileUploaderInfo
    {
        [JsonProperty("fS")]
        public long FileSize { get; set; }

        [JsonProperty("mT")]
        public string MimeType { get; set; }

        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("fN")]
        public string FileName { get; set; }

        [JsonIgnore]
        public Guid InstanceId { get; set; }

        [JsonProperty("pic")]
        public string Picture { get; set; }

        [JsonProperty("pT")]
        public string PreviewTag { get; set; }

        [JsonProperty("dL")]
        public string DownloadLink { get; private set; }

        [JsonProperty("pL")]
        public string PreviewLink { get; private set; }

        [JsonProperty("iFC")]
        public bool IsFromCache { get; set; }

        [JsonProperty("m")]
        public string Message { get; set; }

        public MultipleFileUploaderInfo()
        {
            Id = Guid.NewGuid();
        }

        public void SetLinks(Guid instanceId)
        {
            DownloadLink = GetLink("DownloadFile", instanceId);

            // PreviewTag must be set before SetLinks is called; otherwise PreviewLink stays null.
            if (PreviewTag != null)
            {
                PreviewLink = GetLink("PreviewFile", instanceId);
            }
        }

        private string GetLink(string command, Guid instanceId)
        {
            return MultipleFileUploaderHelper.GetLink(command, instanceId, Id);
        }
    }
}
