/*
 * Table form settings for XML: horizontal and vertical key bindings, key values, elements, cell
 * and header sizes, a description and an optional table data type. The two key trees are held as
 * JSON text in elements named after the tree properties. Sizes are written only when they differ
 * from TableDefaults.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.Framework.Serialization.PlugIns.Xml;

namespace RentaRel.archITekt.Sdo.Core.Data
{
	public class TableFormData
	{

		[XmlSealedType(typeof(List<KeyBinding>))]
		public IList<KeyBinding> HorizontalKeys { get; set; }

		[XmlSealedType(typeof(List<KeyBinding>))]
		public IList<KeyBinding> VerticalKeys { get; set; }

		[XmlSealedType(typeof(List<KeyValue>))]
		public IList<KeyValue> Keys { get; set; }
        
		[XmlSealedType(typeof(List<ElementData>))]
		public IList<ElementData> Elements { get; set; }

		[XmlAttribute]
		public double CellWidth { get; set; } = TableDefaults.CellWidth;
		[XmlAttribute]
		public double CellHeight { get; set; } = TableDefaults.CellHeight;

		/// <summary>
		/// The tree is stored only as JSON in HorizontalTreeText and is parsed on each read.
		/// </summary>
		[XmlIgnore]
		public IList<KeyHierarchy> HorizontalTree
		{
			// Only the setter updates the stored text, so edits to a returned list are kept only
			// when the list is assigned back.
			get => Json.Deserialize<IList<KeyHierarchy>>(HorizontalTreeText);
			set => HorizontalTreeText = Json.Serialize(value);
		}

		[XmlIgnore]
		public IList<KeyHierarchy> VerticalTree
		{
			get => Json.Deserialize<IList<KeyHierarchy>>(VerticalTreeText);
			set => VerticalTreeText = Json.Serialize(value);
		}

		/// <summary>
		/// Element name "VerticalTree" puts the JSON text under the tree's own name in the XML.
		/// </summary>
		[XmlElement(nameof(VerticalTree))]
		public string VerticalTreeText { get; set; }

		[XmlElement(nameof(HorizontalTree))]
		public string HorizontalTreeText { get; set; }

        
		[XmlAttribute]
		public double HeaderHeight { get; set; } = TableDefaults.HeaderHeight;
		[XmlAttribute]
		public double VerticalHeaderWidth { get; set; } = TableDefaults.VerticalHeaderWidth;
		[XmlAttribute]
		public double HorizontalHeaderWidth { get; set; } = TableDefaults.HorizontalHeaderWidth;

		[XmlAttribute]
		public string Description { get; set; }

		/// <summary>
		/// Uses a tolerance of 0.01 against the default. A CellWidth 0.005 away from
		/// TableDefaults.CellWidth is not written and reads back as the default.
		/// </summary>
		public bool ShouldSerializeCellWidth() => Math.Abs(CellWidth - TableDefaults.CellWidth) > 0.01;
		public bool ShouldSerializeCellHeight() => Math.Abs(CellHeight - TableDefaults.CellHeight) > 0.01;
		public bool ShouldSerializeHeaderHeight() => Math.Abs(HeaderHeight - TableDefaults.HeaderHeight) > 0.01;
		public bool ShouldSerializeVerticalHeaderWidth() => Math.Abs(VerticalHeaderWidth - TableDefaults.VerticalHeaderWidth) > 0.01;
		public bool ShouldSerializeHorizontalHeaderWidth() => Math.Abs(HorizontalHeaderWidth - TableDefaults.HorizontalHeaderWidth) > 0.01;
		public bool ShouldSerializeDescription() => !string.IsNullOrEmpty(Description);
		[XmlIgnore]
		public AggregateDataTypeInfo? TableDataType { get; set; }
		[XmlAttribute("TableDataType")]
		public string TableDataTypeXml
		{
			get => TableDataType?.ToString();
			// Null or empty text clears the type, and other text goes through
			// AggregateDataTypeInfo.Parse.
			set => TableDataType = string.IsNullOrEmpty(value) ? null : (AggregateDataTypeInfo?)AggregateDataTypeInfo.Parse(value);
		}
		public bool ShouldSerializeTableDataTypeXml() => TableDataType.HasValue;
	}
}
