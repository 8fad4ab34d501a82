using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace RentaRel.BusinessPlatform.Common.Web.Controls
{
    /// <summary>
    /// Serialized into the Kendo window options; nullable sizes drop out of the output when no
    /// limit is wanted.
    /// </summary>
    public class DialogBoxWeb2Option : ClientConfig
    {
        [JsonProperty("autoOpen")]
        public bool AutoOpen { get; set; }

        [JsonProperty("buttons")]
        public string Buttons { get; set; }

        [JsonProperty("draggable")]
        public bool Draggable { get; set; }

        [JsonProperty("height")]
        public int Height { get; set; }

        [JsonProperty("width")]
        public int Width { get; set; }

        [JsonProperty("maxHeight")]
        public int? MaxHeight { get; set; }

        [JsonProperty("maxWidth")]
        public int? MaxWidth { get; set; }

        [JsonProperty("minHeight")]
        public int? MinHeight { get; set; }

        [JsonProperty("minWidth")]
        public int? MinWidth { get; set; }

        [JsonProperty("modal")]
        public bool Modal { get; set; }

        [JsonProperty("resizable")]
        public bool Resizable { get; set; }

        [JsonProperty("encodeContent")]
        public bool EncodeContent { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("url")]
        public Uri Url { get; set; }

        /// <summary>
        /// Close and BeforeClose reach the client as function references. The window runs its
        /// close handler before closing, where preventing the event keeps it open, and its
        /// deactivate handler once it has closed.
        /// </summary>
        [JsonProperty("deactivate")]
        public JRaw Close { get; set; }

        [JsonProperty("close")]
        public JRaw BeforeClose { get; set; }
    }
}
