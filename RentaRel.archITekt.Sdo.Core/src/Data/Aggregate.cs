/*
 * Describes an aggregate for XML: its name, data type, input dependencies, outputs, hash and
 * description. The typed properties Type, Input and Outputs are XmlIgnore. String proxy properties
 * carry them as attributes, parsing on read and formatting on write. XmlSerializer finds the
 * ShouldSerialize methods by name and uses them to drop attributes that are null, blank or empty.
 * When no explicit outputs were read, Outputs builds a single output from the aggregate's own
 * Name, Type and Description.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core.Data
{
    /// <summary>
    /// Simple aggregate.
    /// </summary>
    public sealed class Aggregate
    {
        [XmlAttribute]
        public string Name { get; set; }
        public bool ShouldSerializeName() => (Name != null);
        
        [XmlAttribute("Type")]
        public string TypeXml
        {
            get => this.Type.ToString();
            set => this.Type = AggregateDataTypeInfo.Parse(value);
        }
        /// <summary>
        /// The Type attribute is written only when there are no AggregateOutput elements; when
        /// outputs exist, each output carries its own type.
        /// </summary>
        public bool ShouldSerializeTypeXml() => this.OutputsXml.Count == 0;

        [XmlAttribute("Input")]
        public string InputXml
        {
            // Dependencies are written sorted by FullPath and joined with ", ". The setter splits
            // on commas and trims each part, so the added space survives a round trip.
            get => string.Join(", ", this.Input.OrderBy(i => i.FullPath));
            set
            {
                // A null or empty attribute maps to the shared empty array, so Input is never null
                // after reading.
                this.Input = string.IsNullOrEmpty(value)
                    ? Empty
                    : value
                        .Split(',')
                        .Select(i => AggregateDependency.Parse(i.Trim()))
                        .ToList();
            }
        }
        public bool ShouldSerializeInputXml() => this.Input.Count > 0;
        [XmlIgnore]
        public IReadOnlyList<AggregateDependency> Input { get; set; } = Empty;

        [XmlIgnore]
        public AggregateDataTypeInfo Type { get; set; } = AggregateDataTypeInfo.NonMandatoryString;

        [XmlElement("AggregateOutput")]
        [XmlSealedType(typeof(List<AggregateOutput>))]
        public IList<AggregateOutput> OutputsXml { get; set; } = new List<AggregateOutput>();
        [XmlIgnore]
        public IList<AggregateOutput> Outputs
        {
            get
            {
                if (this.OutputsXml.Count > 0)
                {
                    return this.OutputsXml;
                }
                // With no explicit outputs, each call returns a new fixed-size one-element array.
                // Changes made to it never reach OutputsXml.
                return new[]
                {
                    new AggregateOutput
                    {
                        Name = Name,
                        Type = Type,
                        Description = Description,
                    },
                };
            }
            set => this.OutputsXml = value;
        }
        public bool ShouldSerializeOutputs() => this.Outputs.Count > 0;

        [XmlAttribute]
        public string Hash { get; set; }
        public bool ShouldSerializeHash() => !string.IsNullOrWhiteSpace(this.Hash);

        [XmlAttribute]
        public string Description { get; set; }
        public bool ShouldSerializeDescription() => !string.IsNullOrWhiteSpace(this.Description);

        /// <summary>
        /// Sets the description and returns this instance, so calls can be chained with SetName.
        /// </summary>
        public Aggregate SetDescription(string description)
        {
            this.Description = description;
            return this;
        }

        public Aggregate SetName(string name)
        {
            this.Name = name;
            return this;
        }

        /// <summary>
        /// A shared zero-length instance used as the default and for empty input, which avoids
        /// allocating a list per aggregate.
        /// </summary>
        private static readonly AggregateDependency[] Empty = { };
    }
}
