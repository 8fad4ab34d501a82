/*
 * Describes a set of aggregates in one data space for XML and serves as the ISdoMetaContext.
 * OutputPath and InputDataPath start with default paths. Preview and the two paths are written
 * only when they hold something other than blank or the default.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public sealed class MetaDescription : ISdoMetaContext
	{
		[XmlAttribute]
		public string Type { get; set; }
		[XmlAttribute]
		public string DataSpace { get; set; }
		[XmlElement("Aggregate")]
		[XmlSealedType(typeof(List<Aggregate>))]
		public IList<Aggregate> Aggregates { get; set; }
		[XmlAttribute]
		public string OutputPath { get; set; } = "\\Agregaty";
		[XmlAttribute]
		public string InputDataPath { get; set; } = "\\";

		public string Preview { get; set; }
		public bool ShouldSerializePreview() => !string.IsNullOrWhiteSpace(Preview);
		/// <summary>
		/// A default or empty OutputPath is left out when writing, and the initializer supplies the
		/// default again on reading, so the attribute can be absent.
		/// </summary>
		public bool ShouldSerializeOutputPath() => !string.IsNullOrEmpty(OutputPath) && OutputPath != "\\Agregaty";
		public bool ShouldSerializeInputDataPath() => !string.IsNullOrEmpty(InputDataPath) && InputDataPath != "\\";
	}
}
