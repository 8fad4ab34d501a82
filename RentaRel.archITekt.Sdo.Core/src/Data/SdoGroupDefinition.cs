/*
 * Serializable group naming aggregates in one data space, with its column definitions written as
 * ColumnsDefinition elements.
 */
using System;
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Core.AggregateList.Definition;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	[Serializable]
	public class SdoGroupDefinition
	{
		[XmlAttribute]
		public string DataSpace { get; set; }
		[XmlSealedType(typeof(string[]))]
		public string[] Aggregates { get; set; }
		/// <summary>
		/// Starts as an empty array, so a new instance holds no null column list.
		/// </summary>
		[XmlElement("ColumnsDefinition")]
		[XmlSealedType(typeof(ColumnDefinition[]))]
		public ColumnDefinition[] ColumnDefinitions { get; set; } = new ColumnDefinition[0];
	}
}
