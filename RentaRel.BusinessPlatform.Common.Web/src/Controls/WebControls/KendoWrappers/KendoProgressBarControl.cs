/*
 * Server control for a Kendo progress bar that renders a hidden field and a panel, and hands the
 * client initializer its options object. The bar's value is stored as JSON text in the hidden
 * field, so Text and Options.Value read and write the same string, and that string is posted back
 * with the form. The two children are added in OnInit. The control writes no begin or end tag of
 * its own, and ClientID points at the panel so client script binds there.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoProgressBarControl : KendoBaseControlWithOwnSerializationSettings
    {
        /// <summary>
        /// Holds the bar value as JSON text, shared by Text and Options.Value.
        /// </summary>
        private readonly HiddenField _hiddenField = new HiddenField();

        private readonly Panel _panel = new Panel();

        public KendoProgressBarControl()
        {
            Options = new ProgressBarOptions(this);
        }

        public ProgressBarOptions Options { get; }

        /// <summary>
        /// Returns the inner panel's id, so the initializer targets the panel rather than a wrapper
        /// element.
        /// </summary>
        public override string ClientID => _panel.ClientID;

        protected override string InitializationJavaScriptFunction => "kendoArchProgressBar";

        public override string Text
        {
            get => _hiddenField.Value;
            set => _hiddenField.Value = value;
        }

        /// <summary>
        /// Ignores the arguments gathered so far and returns the options object, so only
        /// ProgressBarOptions properties reach the client.
        /// </summary>
        public override object PrepareArguments(Dictionary<string, object> currentArguments)
        {
            return Options;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(_hiddenField);
            Controls.Add(_panel);
        }

        /// <summary>
        /// Left empty so that no outer element is written for the control itself.
        /// </summary>
        public override void RenderBeginTag(HtmlTextWriter writer)
        {
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
        }

        public class ProgressBarOptions
        {
            private readonly KendoProgressBarControl _parent;

            internal ProgressBarOptions(KendoProgressBarControl parent)
            {
                _parent = parent;
            }

            [JsonProperty("chunkCount")]
            public int ChunkCount { get; set; }

            [JsonProperty("min")]
            public decimal Min { get; set; }

            [JsonProperty("orientation")]
            public KendoControlOrientation Orientation { get; set; }

            [JsonProperty("reverse")]
            public bool Reverse { get; set; }

            [JsonProperty("type")]
            public ProgressBarType Type { get; set; }

            [JsonProperty("value")]
            public object Value
            {
                // Each read deserializes the hidden field's JSON again, and each write serializes
                // into that field, so this property and Text are two views of one string.
                get => KendoBaseControl.DeserializeFromJson<object>(_parent._hiddenField.Value);
                set => _parent._hiddenField.Value = KendoBaseControl.SerializeToJson(value, null);
            }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("color")]
            public string Color { get; set; }

            /// <summary>
            /// Max defaults to 100 and the status is shown by default, while Min starts at 0.
            /// </summary>
            [JsonProperty("max")]
            public decimal Max { get; set; } = 100;

            [JsonProperty("showStatus")]
            public bool ShowStatus { get; set; } = true;
        }
    }
}
