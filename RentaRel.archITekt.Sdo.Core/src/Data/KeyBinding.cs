/*
 * Binds a named column to a table axis or role through Direction. The optional template data type
 * is written as an attribute only when Direction is Template.
 */
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    /// <summary>
    /// Metadata to identify table axis with columns.
    /// </summary>
    public sealed class KeyBinding
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public KeyDirection Direction { get; set; }

        [XmlAttribute("TemplateDataType")]
        public string TemplateDataTypeXml
        {
            get => this.TemplateDataType?.ToString();
            // An empty or missing attribute reads as null rather than being passed to Parse.
            set => this.TemplateDataType = string.IsNullOrEmpty(value) ? default(AggregateDataTypeInfo?) : AggregateDataTypeInfo.Parse(value);
        }
        public bool ShouldSerializeTemplateDataTypeXml() => this.Direction == KeyDirection.Template;

        [XmlIgnore]
        public AggregateDataTypeInfo? TemplateDataType { get; set; }
    }
}
