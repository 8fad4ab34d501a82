/*
 * One keyed entry for XML: an id, an optional data type, a templated name, a value and a
 * description. The data type travels as text through AggregateDataTypeInfo's ToString and Parse,
 * and the ShouldSerialize methods leave out unset or empty parts.
 */
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public sealed class KeyValue
	{
		[XmlAttribute]
		public int Id { get; set; }
		[XmlIgnore]
		public AggregateDataTypeInfo? DataType { get; set; }
		[XmlAttribute("DataType")]
		public string DataTypeXml
		{
			get => DataType?.ToString();
			// Null or empty text gives no data type, so an omitted attribute reads back as null.
			set => DataType = string.IsNullOrEmpty(value) ? null : (AggregateDataTypeInfo?)AggregateDataTypeInfo.Parse(value);
		}
		[XmlAttribute]
		public string TemplatedName { get; set; }
		public bool ShouldSerializeDataTypeXml() => DataType.HasValue;
		public bool ShouldSerializeTemplatedName() => !string.IsNullOrEmpty(TemplatedName);
		public object Value { get; set; }
		public string Description { get; set; }
		public bool ShouldSerializeDescription() => !string.IsNullOrEmpty(Description);
	}
}
