/*
 * Mapping settings serialized to XML: the input aggregate and data space as attributes, plus input
 * and output lists of SimpleSchemaOperation, each marked with XmlSealedType naming
 * List<SimpleSchemaOperation>.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.PlugIns.Xml;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public class MappingData
	{
		[XmlAttribute]
		public string InputAggregate { get; set; }
		[XmlAttribute]
		public string InputDataSpace { get; set; }
		[XmlSealedType(typeof(List<SimpleSchemaOperation>))]
		public IList<SimpleSchemaOperation> Input { get; set; }
		[XmlSealedType(typeof(List<SimpleSchemaOperation>))]
		public IList<SimpleSchemaOperation> Output { get; set; }
	}
}
