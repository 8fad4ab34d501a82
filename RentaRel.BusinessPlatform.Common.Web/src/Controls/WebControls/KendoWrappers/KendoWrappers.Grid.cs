/*
 * JSON shapes for the grid's column and data-source configuration, serialized into the grid config
 * through Newtonsoft attributes. GridColumn and SelectableGridColumn derive from GridColumnBase
 * and fill Options.Columns. CellAttributes sends its style through CellStyleConverter as a single
 * CSS string. Click handlers are held as JRaw so they are emitted as code. Schema builds a Model
 * whose fields are keyed by field name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {
    public class CellStyle {
        [JsonProperty("text-align")]
        public string TextAlign { get; set; }

        [JsonProperty("justify-content", NullValueHandling = NullValueHandling.Ignore)]
        public string JustifyContent { get; set; }
    }

    /// <summary>
    /// Writes the public properties of any object as "name:value" pairs joined by ";", taking each
    /// name from the property's JsonProperty. For example, TextAlign "right" and JustifyContent
    /// "end" give "text-align:right;justify-content:end".
    /// </summary>
    class CellStyleConverter : JsonConverter {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            if (value == null) {
                return;
            }
            var styleValues = value.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(x => $"{x.GetCustomAttribute<JsonPropertyAttribute>().PropertyName}:{x.GetValue(value)}");

            // Emitted as one JSON string, not as a nested object.
            serializer.Serialize(writer, string.Join(";", styleValues));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            // Reading does not parse the style string back; it defers to default deserialization.
            return serializer.Deserialize(reader);
        }

        /// <summary>
        /// Accepts every type, and it takes effect only where it is attached by attribute, as on
        /// CellAttributes.Style.
        /// </summary>
        public override bool CanConvert(Type objectType) => true;
    }

    public class CellCommand {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// Raw so that the handler is emitted as a JavaScript function rather than a quoted string.
        /// </summary>
        [JsonProperty("click")]
        public JRaw RawClick { get; set; }

        [JsonIgnore]
        public string ClickFunction {
            get {
                return (string)((JValue)RawClick)?.Value;
            }
            set {
                RawClick = value != null ? new JRaw(value) : null;
            }
        }

        [JsonProperty("iconClass")]
        public string IconClass { get; set; }
        [JsonProperty("className")]
        public string ClassName { get; set; }
        /// <summary>
        /// Plain string, so unlike click it is emitted quoted.
        /// </summary>
        [JsonProperty("visible")]
        public string VisibleFunction { get; set; }

        [JsonProperty("attr")]
        public Dictionary<string, string> Attributes { get; set; }
    }

    public class CellAttributes {
        [JsonProperty("style")]
        [JsonConverter(typeof(CellStyleConverter))]
        public CellStyle Style { get; set; }
        [JsonProperty("class")]
        public string Class { get; set; }
    }

    public abstract class GridColumnBase {
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Include overrides the serializer-wide ignore-defaults rule, so false is still written
        /// and the column is explicitly not sortable.
        /// </summary>
        [JsonProperty("sortable", DefaultValueHandling = DefaultValueHandling.Include)]
        public bool Sortable { get; set; }
    }

    public class GridColumn : GridColumnBase {
        [JsonProperty("field")]
        public string Field { get; set; }

        /// <summary>
        /// "string" | "number" | "date" | "boolean"
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("format")]
        public string Format { get; set; }
        [JsonProperty("template")]
        public string Template { get; set; }
        [JsonProperty("width")]
        public string Width { get; set; }
        /// <summary>
        /// Under the base ignore-defaults settings a false value is omitted, so the key appears
        /// only for hidden columns.
        /// </summary>
        [JsonProperty("hidden")]
        public bool Hidden { get; set; }
        [JsonProperty("attributes")]
        public CellAttributes Attrbiutes { get; set; }
        [JsonProperty("headerAttributes")]
        public CellAttributes HeaderAttributes { get; set; }
        [JsonProperty("command")]
        public IEnumerable<CellCommand> CellCommands { get; set; }

    }

    /// <summary>
    /// Checkbox column with selectable true and a 40px width by default; true is emitted because
    /// only default values are dropped.
    /// </summary>
    public class SelectableGridColumn : GridColumnBase {
        [JsonProperty("selectable")]
        public bool Selectable { get; set; } = true;

        [JsonProperty("width")]
        public string Width { get; set; } = "40px";
    }

    /// <summary>
    /// The defaults name the JSON response properties that hold the rows ("Data") and the total
    /// ("Total").
    /// </summary>
    public class Schema {
        public Schema(string id, IEnumerable<SchemaField> schemaFields) {
            Model = new Model(id, schemaFields);
        }

        [JsonProperty("model")]
        public Model Model { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; } = "json";
        [JsonProperty("data")]
        public string DataField { get; set; } = "Data";
        [JsonProperty("total")]
        public string TotalField { get; set; } = "Total";
    }
    public class Model {
        public Model(string id, IEnumerable<SchemaField> schemaFields) {
            Id = id;
            // Fields with an empty Type are dropped, and the rest are keyed by Field. For example,
            // Name/string and Id/null keep only "Name". A duplicate or null Field makes
            // ToDictionary throw.
            Fields = schemaFields.Where(x => !string.IsNullOrEmpty(x.Type)).ToDictionary(x => x.Field);
        }

        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("fields")]
        public Dictionary<string, SchemaField> Fields { get; private set; }
    }

    public class SchemaField {
        /// <summary>
        /// Not serialized, because it becomes the key in Model.Fields.
        /// </summary>
        [JsonIgnore]
        public string Field { get; set; }

        /// <summary>
        /// one of "string" | "number" | "date" | "boolean"
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("format")]
        public string Format { get; set; }
    }
}
