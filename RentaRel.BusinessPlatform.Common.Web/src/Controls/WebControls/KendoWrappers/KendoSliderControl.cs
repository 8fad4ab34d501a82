/*
 * Server control for a Kendo slider whose options object is sent as its full set of initialization
 * arguments. PrepareArguments copies a server-side change handler from the gathered arguments into
 * the options. RegisterCustomEvents turns an "onchange" custom event into a raw JavaScript
 * function on the options and appends the script of any other event to the HTML attribute of the
 * same name. By default the options give a range from 0 to 10 with steps of 1 and 5, shown buttons
 * and ticks on both sides.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoSliderControl : KendoBaseControlWithOwnSerializationSettings
    {
        public SliderOptions Options { get; } = new SliderOptions();

        public override object PrepareArguments(Dictionary<string, object> currentArguments)
        {
            // Change is a key defined in a base class. When present, its value moves into
            // Options.OnChange, and the other gathered arguments are not sent.
            if (currentArguments.ContainsKey(Change))
            {
                Options.OnChange = currentArguments[Change];
            }
            return Options;
        }

        public override void RegisterCustomEvents(List<CustomEvent> eventsList)
        {
            if (eventsList == null)
            {
                return;
            }
            // A later "onchange" event replaces the function set by an earlier one, because
            // OnChangeJs is overwritten, not appended.
            foreach (var ce in eventsList)
            {
                if (ce.JavaScriptControlEvent.ActionName == "onchange")
                {
                    // JRaw keeps the text unquoted in the JSON, so the client gets a real
                    // function; a script "x()" becomes function(){ x() }.
                    Options.OnChangeJs = new JRaw("function(){ " + ce.JavaScript + " }");
                }
                else
                {
                    // Scripts pile up on the attribute. If the attribute is missing, the indexer
                    // yields null, and C# string concatenation treats that as empty.
                    Attributes[ce.JavaScriptControlEvent.ActionName] += ce.JavaScript;
                }
            }
        }

        protected override string InitializationJavaScriptFunction => "kendoArchSlider";

        public class SliderOptions
        {
            /// <summary>
            /// Min starts at 0 and Max defaults to 10.
            /// </summary>
            [JsonProperty("min")]
            public decimal Min { get; set; }

            [JsonProperty("smallStep")]
            public decimal SmallStep { get; set; } = 1;

            [JsonProperty("largeStep")]
            public decimal LargeStep { get; set; } = 5;

            [JsonProperty("max")]
            public decimal Max { get; set; } = 10;

            [JsonProperty("showButtons")]
            public bool ShowButtons { get; set; } = true;

            [JsonProperty("orientation")]
            public KendoControlOrientation Orientation { get; set; }

            [JsonProperty("tickPlacement")]
            public SliderTickPlacement TickPlacement { get; set; } = SliderTickPlacement.Both;

            [JsonProperty("tooltip")]
            public SliderTooltip Tooltip { get; set; }

            [JsonProperty("readOnly")]
            public bool ReadOnly { get; set; }

            [JsonProperty("relatedTextBoxControlName")]
            public string RelatedTextBoxControlName { get; set; }

            [JsonProperty("dataType")]
            public SliderDataType DataType { get; set; }

            [JsonProperty("disableRelatedControl")]
            public bool DisableRelatedControl { get; set; }

            [JsonProperty("onChange")]
            public object OnChange { get; set; }

            [JsonProperty("onChangeJs")]
            public object OnChangeJs { get; set; }

            public class SliderTooltip
            {
                [JsonProperty("enabled")]
                public bool Enabled { get; set; }

                [JsonProperty("format")]
                public string Format { get; set; }

                [JsonProperty("template")]
                public string Template { get; set; }
            }
        }
    }
}
