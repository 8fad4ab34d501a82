/*
 * Describes one output of an aggregate. The data type is held as a typed value and written to and
 * read from XML as the string Type attribute, which AggregateDataTypeInfo.Parse converts back. A
 * null or empty Description is left out.
 */
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    /// <summary>
    /// Description of aggregate output.
    /// </summary>
    public sealed class AggregateOutput
    {
        [XmlIgnore]
        public AggregateDataTypeInfo Type { get; set; }
        [XmlAttribute]
        public string Description { get; set; }
        private bool ShouldSerializeDescription() => !string.IsNullOrEmpty(Description);

        [XmlAttribute("Type")]
        public string TypeXml
        {
            get => this.Type.ToString();
            set => this.Type = AggregateDataTypeInfo.Parse(value);
        }
        [XmlAttribute]
        public string Name { get; set; }
    }
}
