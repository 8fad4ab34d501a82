/*
 * Holds a package context and an optional task hierarchy id, along with the package's serialized
 * text. Serialize wraps the package XML in a Dataspace element that carries the id as an
 * attribute. Deserialize scans XML for that element and a PackageContext element, then builds a
 * model from the package text. A model made from text parses it into the package, and one made
 * from a package serializes it into the text.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using VTS2.Core.Blocks;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
	public class DataSpaceModel
	{
		private const string PackageElementName = "PackageContext";
		private const string DataSpaceElementName = "Dataspace";
		private readonly PackageContext _package;
		public Guid? TaskHierarchyId { get; }

		public string PackageContent { get; private set; }

		/// <summary>
		/// Starts with a new, empty PackageContext and no task hierarchy id.
		/// </summary>
		public DataSpaceModel()
			: this(new PackageContext(), null)
		{
		}

		public DataSpaceModel(PackageContext package, Guid? taskHierarchyId)
		{
			TaskHierarchyId = taskHierarchyId;
			_package = package;
			// PackageContent is captured here and only the constructors set it, so it reflects the
			// package at construction.
			PackageContent = package.Serialize();
		}

		public DataSpaceModel(string packageContent, Guid? taskHierarchyId)
		{
			TaskHierarchyId = taskHierarchyId;
			PackageContent = packageContent;
			_package = PackageContext.Deserialize(packageContent);
		}

		public string Serialize()
		{
			var settings = new XmlWriterSettings
			{
				CloseOutput = false,
				Encoding = Encoding.UTF8,
				Indent = true,
				OmitXmlDeclaration = false,
			};
			var xmlOutputBuilder = new StringBuilder();
			using (var writer = XmlWriter.Create(new StringWriter(xmlOutputBuilder), settings))
			{
				writer.WriteStartElement(DataSpaceElementName);
				// The attribute is written only for a non-empty id, so Guid.Empty is not written
				// and reads back as null.
				if (TaskHierarchyId.HasValue)
				{
					if (TaskHierarchyId != Guid.Empty)
					{
						writer.WriteAttributeString("TaskHierarchyId", TaskHierarchyId.ToString());
					}
				}
				_package.Serialize(writer);
				writer.WriteEndElement();
				// Flushes before reading the builder so all buffered output is included.
				writer.Flush();
				return xmlOutputBuilder.ToString();
			}
		}

		public static DataSpaceModel Deserialize(string xml)
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
			{
				string packageContent = null;
				Guid? taskHierarchyId = null;
				while (reader.Read())
				{
					// The id comes from the Dataspace element's attribute. A missing attribute
					// gives null, and malformed text makes Guid.Parse throw.
					if (reader.IsStartElement() && reader.Name == DataSpaceElementName)
					{
						var value = reader.GetAttribute("TaskHierarchyId");
						taskHierarchyId = value == null ? (Guid?)null : Guid.Parse(value);
					}
					if (reader.IsStartElement() && reader.Name == PackageElementName)
					{
						// Takes the whole PackageContext element, tags included, as the package
						// text. If several appear, the last one read wins.
						packageContent = reader.ReadOuterXml();
					}
				}
				if (packageContent == null)
				{
					// XML without a PackageContext element cannot produce a model.
					throw new InvalidOperationException("PackageContext tag not present in xml data.");
				}
				return new DataSpaceModel(packageContent, taskHierarchyId);
			}
		}
	}
}
