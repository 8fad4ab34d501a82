/*
 * Server control wrapping a Kendo scheduler that renders only an inner panel and builds its
 * initialization arguments by reflection. CreateControlArguments walks SchedulerOptions and keeps
 * the properties that are non-null and marked with AutoMapControlArgumentsAttribute. Each kept
 * property's attribute maps its value to a key/value pair, and an index is appended after them.
 * OnInit adds the panel, takes the index from a named global sequence and queues a DOM-ready
 * resize of the client widget. The serializer writes enums as camel-case strings and leaves out
 * null values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using RentaRel.BusinessPlatform.Common.Attributes;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public class KendoSchedulerControl : KendoBaseControl
    {
        /// <summary>
        /// The element the client widget attaches to; ClientID returns its id.
        /// </summary>
        private readonly Panel mainPanel = new Panel();

        public SchedulerOptions Options { get; } = new SchedulerOptions();

        protected override string InitializationJavaScriptFunction => "kendoArchScheduler";

        protected override bool ShouldRenderTags => false;

        public override string ClientID => mainPanel.ClientID;

        /// <summary>
        /// Assigned in OnInit and sent to the client under the "index" key.
        /// </summary>
        public int Index { get; set; }

        protected override Dictionary<string, object> CreateControlArguments()
        {
            // Value-type properties such as Date, Selectable and AllDaySlot are never null, so
            // they always pass this filter; reference-type ones like Toolbar or DataSource are
            // skipped while unset.
            var propertiesWithControlArgumentAttribute = Options.GetType().GetProperties()
                .Where(
                    p => p.GetValue(Options) != null && p.CustomAttributes
                        .Any(a => a.AttributeType == typeof(AutoMapControlArgumentsAttribute)));
            var controlArguments = new Dictionary<string, object>();
            foreach (var property in propertiesWithControlArgumentAttribute)
            {
                // The attribute decides both the key and the value sent; the property value is
                // read a second time here.
                var argument =
                    ((AutoMapControlArgumentsAttribute) property.GetCustomAttribute(
                        typeof(AutoMapControlArgumentsAttribute))).MapArgument(property.GetValue(Options, null));
                // Dictionary.Add throws ArgumentException if two attributes map to the same key,
                // or if one maps to "index", which is added below.
                controlArguments.Add(argument.Key, argument.Value);
            }
            controlArguments.Add("index", Index);
            return controlArguments;
        }

        /// <summary>
        /// A new settings object is built on each access; Include keeps false and zero values in
        /// the output, while Ignore drops null members.
        /// </summary>
        protected override JsonSerializerSettings OwnJsonSerializerSettings =>
            new JsonSerializerSettings
            {
                DefaultValueHandling = DefaultValueHandling.Include,
                NullValueHandling = NullValueHandling.Ignore,
                Converters =
                {
                    new StringEnumConverter(new CamelCaseNamingStrategy())
                }
            };

        /// <summary>
        /// Returns the arguments unchanged, as built by CreateControlArguments.
        /// </summary>
        public override object PrepareArguments(Dictionary<string, object> currentArguments)
        {
            return currentArguments;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(mainPanel);
            // Runs after base.OnInit and takes the next number from the "_schedulerIndex_"
            // sequence.
            Index = GlobalSequences.GetNext("_schedulerIndex_");
            // Queued for DOM ready; it looks up the widget in the panel's jQuery data under
            // kendoArchScheduler, the same name as the initializer.
            JsArgumentsHelper.AddDomReady(Page, $"$('#{ClientID}').data().kendoArchScheduler.resize()");
        }

        /// <summary>
        /// Every property carries the mapping attribute with an explicit argument name. The
        /// defaults give a selectable scheduler with work hours shown from 06:00 to 20:00 and the
        /// week view selected.
        /// </summary>
        public class SchedulerOptions
        {
            [AutoMapControlArguments(false, controlArgumentName: "Date")]
            public DateTime Date { get; set; } = DateTime.Today;

            [AutoMapControlArguments(false, controlArgumentName: "EventWPReloadType")]
            public object EventWPReloadType { get; set; }

            [AutoMapControlArguments(false, controlArgumentName: "Height")]
            public string Height { get; set; }

            [AutoMapControlArguments(false, controlArgumentName: "Editable")]
            public object Editable { get; set; } =
                new {resize = true, speedyResize = false, bvipResize = false, destroy = true, move = false, confirmation = ""};

            [AutoMapControlArguments(false, controlArgumentName: "Toolbar")]
            public string[] Toolbar { get; set; }

            [AutoMapControlArguments(false, controlArgumentName: "Selectable")]
            public bool Selectable { get; set; } = true;

            [AutoMapControlArguments(false, controlArgumentName: "AllDaySlot")]
            public bool AllDaySlot { get; set; }

            [AutoMapControlArguments(false, controlArgumentName: "DataSource")]
            public List<SchedulerItem> DataSource { get; set; }

            [AutoMapControlArguments(false, controlArgumentName: "ShowWorkHours")]
            public bool ShowWorkHours { get; set; } = true;

            /// <summary>
            /// Parsed from a constant string with the current culture; the paired WorkDayEnd is
            /// built the same way.
            /// </summary>
            [AutoMapControlArguments(false, controlArgumentName: "WorkDayStart")]
            public DateTime WorkDayStart { get; set; } = DateTime.Parse("2000-01-01 06:00");

            [AutoMapControlArguments(false, controlArgumentName: "WorkDayEnd")]
            public DateTime WorkDayEnd { get; set; } = DateTime.Parse("2000-01-01 20:00");

            [AutoMapControlArguments(false, controlArgumentName: "Resources")]
            public object Resources { get; set; }

            /// <summary>
            /// Mixes plain view names with an object view; the week entry is flagged as selected.
            /// </summary>
            [AutoMapControlArguments(false, controlArgumentName: "Views")]
            public object[] Views { get; set; } =
            {
                "day",
                new {type = "week", selected = true},
                "month"
            };
        }

        /// <summary>
        /// One scheduler event, serialized under the lowercase JSON names given by the attributes.
        /// </summary>
        public class SchedulerItem
        {
            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("start")]
            public DateTime Start { get; set; }

            [JsonProperty("end")]
            public DateTime End { get; set; }

            [JsonProperty("title")]
            public string Title { get; set; }

            [JsonProperty("eventColor")]
            public string EventColor { get; set; }
        }
    }
}
