/*
 * Server-side wrapper for a client grid that is initialized through "kendoArchGrid" on the element
 * of an inner panel. Four hidden fields carry grid state across postbacks: selected items, current
 * item, page index and total record count. The config sends the client ids of these fields so
 * client script can write into them, and the properties read them back as JSON or numbers.
 * CreateControlArguments builds the config by reflecting over the attributed Options properties,
 * then adds selection mode, field ids, page, events and the grid index. PrepareArguments adds
 * refresh and hideableColumns only when they are set, and it does not add the base size and
 * rounded defaults. OnInit must run before rendering, because it adds the child fields and assigns
 * Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Common.Attributes;
using System.Reflection;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {
    public class KendoArchGrid : KendoBaseControl {
        /// <summary>
        /// View state is disabled for this field only, so the current element is not restored from
        /// view state; the other fields keep theirs.
        /// </summary>
        private readonly HiddenField _currentElementField = new HiddenField { EnableViewState = false };
        private readonly HiddenField _selectedElementsField = new HiddenField();
        private readonly HiddenField _pageIndexField = new HiddenField();
        /// <summary>
        /// Filled by client script through the "totalRecords" id in the config, and read back by
        /// IsEmpty.
        /// </summary>
        private readonly HiddenField _totalRecords = new HiddenField();
        private readonly Panel _panel = new Panel();

        protected override bool ShouldRenderTags => false;

        /// <summary>
        /// Returns the panel's id, so the widget registration and the visibility script in the base
        /// Render both target the panel element rather than this control.
        /// </summary>
        public override string ClientID => _panel.ClientID;

        /// <summary>
        /// Assigned in OnInit from the "_gridIndex_" sequence and sent to the client as
        /// "gridIndex".
        /// </summary>
        public int Index { get; private set; }

        protected override string InitializationJavaScriptFunction => "kendoArchGrid";

        public object[] CurrentSelectedElement {
            get {
                // A missing or "null" JSON value deserializes to null, which reads as an empty
                // array; a JSON array yields its items, and any other present value is wrapped as
                // a single-element array.
                var element = DeserializeFromJson<object>(_currentElementField.Value);
                if (element is JArray array)
                    return array.ToObject<object[]>();

                return element == null ? new object[0] : new[] { element };
            }
            set {
                // Serialized with the base settings, so a null array is stored as the JSON text
                // null, which the getter reads back as an empty array.
                _currentElementField.Value = SerializeToJson(value);
            }
        }

        public object[] SelectedElements {
            // Whatever deserializes to null yields an empty array; malformed JSON makes Newtonsoft
            // throw.
            get => DeserializeFromJson<object[]>(_selectedElementsField.Value) ?? new object[0];
            set => _selectedElementsField.Value = SerializeToJson(value);
        }

        public int PageIndex {
            get {
                // An empty or non-integer field falls back to page 1; for example, "" gives 1 and
                // "3" gives 3.
                return int.TryParse(_pageIndexField.Value, out int pageIndex) ? pageIndex : 1;
            }
            set => _pageIndexField.Value = value.ToString();
        }

        public bool? IsEmpty {
            get {
                // Null means the count is unknown because the field is empty or not a number; the
                // value is true only when the parsed total is 0.
                return long.TryParse(_totalRecords.Value, out var total) ? total == 0 : (bool?)null;
            }
        }

        /// <summary>
        /// Only properties marked with AutoMapControlArguments reach the config through reflection.
        /// SelectionMode, Refresh and HideableColumns have no marker and are handled by hand in
        /// CreateControlArguments and PrepareArguments.
        /// </summary>
        public class ArchGridInitOptions {            
            [AutoMapControlArguments(false, null, "Url")]
            public string Url { get; set; }

            [AutoMapControlArguments(true, null, "ListId")]
            public Guid ListId { get; set; }

            public SelectionMode SelectionMode { get; set; }

            [AutoMapControlArguments(false, null, "Columns")]
            public IEnumerable<GridColumnBase> Columns { get; set; }

            [AutoMapControlArguments(false, null, "VirtualScrolling")]
            public bool VirtualScrolling { get; set; } = false;

            [AutoMapControlArguments(false, null, "FilterPanel")]
            public string FilterPanel { get; set; }

            [AutoMapControlArguments(false, null, "PageSize")]
            public int PageSize { get; set; } = 10;

            [AutoMapControlArguments(false, null, "Schema")]
            public Schema Schema { get; set; }

            [AutoMapControlArguments(false, null, "ControlName")]
            public string ControlName { get; set; }

            [AutoMapControlArguments(true, null, "ParentId")]
            public object ParentId { get; set; }

            /// <summary>
            /// Sent as "refresh" only when it is greater than 0.
            /// </summary>
            public int Refresh { get; set; }

            public bool HideableColumns { get; set; }
            [AutoMapControlArguments(false, null, "HideBottomPanel")]
            public bool HideBottomPanel { get; set; }
            [AutoMapControlArguments(false, null, "Height")]
            public int Height { get; set; }
            [AutoMapControlArguments(false, null, "AutoFitColumn")]
            public bool AutoFitColumn { get; set; }
            [AutoMapControlArguments(false, null, "VerticalOnMobile")]
            public bool VerticalOnMobile { get; set; }
            [AutoMapControlArguments(false, "toolbarTemplateId", "ToolBarTemplateId")]
            public string ToolBarTemplateId { get; set; }
            [AutoMapControlArguments(false, null, "SelectedIds")]
            public object SelectedIds { get; set; }
            [AutoMapControlArguments(false, null, "Sort")]
            public object Sort { get; set; }
            [AutoMapControlArguments(false, null, "ParentFormParameters")]
            public string ParentFormParameters { get; set; }
            [AutoMapControlArguments(false, null, "AutoLoad")]
            public bool AutoLoad { get; set; } = true;
            /// <summary>
            /// The attribute applies to ControlId; the blank line does not detach it.
            /// </summary>
            [AutoMapControlArguments(false, null, "ControlId")]

            public string ControlId { get; set; }

        }

        /// <summary>
        /// Handler bodies are held as JRaw, so they serialize as raw JavaScript instead of quoted
        /// strings. The string properties are ignored views over them for callers.
        /// </summary>
        public class ArchGridEvents {
            [JsonProperty("click")]
            public JRaw RawClick { get; private set; }
            [JsonProperty("dblClick")]
            public JRaw RawDoubleClick { get; private set; }
            [JsonProperty("dataLoad")]
            public JRaw RawDataLoad { get; private set; }

            [JsonIgnore]
            public string Click {
                get {
                    // JRaw derives from JValue, so the cast recovers the script text; it gives
                    // null when no handler is set.
                    return (string)((JValue)RawClick)?.Value;
                }
                set {
                    // Setting null clears the handler, and because the serializer ignores nulls
                    // the key is then left out of the emitted object.
                    RawClick = value != null ? new JRaw(value) : null;
                }
            }

            [JsonIgnore]
            public string DoubleClick {
                get {
                    return (string)((JValue)RawDoubleClick)?.Value;
                }
                set {
                    RawDoubleClick = value != null ? new JRaw(value) : null;
                }
            }

            [JsonIgnore]
            public string DataLoad {
                get {
                    return (string)((JValue)RawDataLoad)?.Value;
                }
                set {
                    RawDataLoad = value != null ? new JRaw(value) : null;
                }
            }
        }

        public ArchGridInitOptions Options { get; set; } = new ArchGridInitOptions();
        public ArchGridEvents Events { get; } = new ArchGridEvents();

        /// <summary>
        /// Replaces the base override, so the size and rounded defaults are not added for this
        /// grid.
        /// </summary>
        public override object PrepareArguments(Dictionary<string, object> currentArguments) {
            if (Options.Refresh > 0)
                currentArguments.Add("refresh", Options.Refresh);

            if (Options.HideableColumns)
                currentArguments.Add("hideableColumns", true);

            return currentArguments;
        }

        protected override Dictionary<string, object> CreateControlArguments() {
            // Picks only the Options properties that carry AutoMapControlArgumentsAttribute; the
            // key and value of each entry come from that attribute's MapArgument.
            var properties = Options.GetType()
                .GetProperties()
                .Where(p => p.CustomAttributes.Any(a => a.AttributeType == typeof(AutoMapControlArgumentsAttribute)));

            var config = new Dictionary<string, object>();

            foreach (var prop in properties) {
                var mappedAttribute = prop.GetCustomAttribute<AutoMapControlArgumentsAttribute>()
                    .MapArgument(prop.GetValue(Options));

                // Dictionary.Add throws if two mappings produce the same key, or if a key clashes
                // with those added below.
                config.Add(mappedAttribute.Key, mappedAttribute.Value);
            }

            // Any mode other than Single becomes multi-row selection on the client.
            config.Add("selectionMode", Options.SelectionMode == SelectionMode.Single ? "row" : "multiple, row");
            // Client ids of the hidden fields, so client script can write the selection, current
            // item, page and total into them before a postback.
            config.Add("dataField", _selectedElementsField.ClientID);
            config.Add("currentField", _currentElementField.ClientID);
            config.Add("pageField", _pageIndexField.ClientID);
            config.Add("totalRecords", _totalRecords.ClientID);
            // Sends the posted page index back, so after a postback the grid reopens on the page
            // it was on.
            config.Add("page", PageIndex);
            // Serialized as a nested object whose handlers come out as raw functions.
            config.Add("events", Events);
            config.Add("gridIndex", Index);

            return config;
        }

        protected override void OnInit(EventArgs e) {
            base.OnInit(e);
            Controls.Add(_selectedElementsField);
            Controls.Add(_currentElementField);
            Controls.Add(_pageIndexField);
            Controls.Add(_totalRecords);
            Controls.Add(_panel);
            // The index is drawn after the child controls are added and is sent with the config as
            // "gridIndex".
            Index = GlobalSequences.GetNext("_gridIndex_");
        }
    }
}
