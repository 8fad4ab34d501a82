// Stands in for VTS2.Base.Data.RecordDefFormat, the VTS2 record definition format: a schema written as XML records and fields.
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using VTS2.Base.Data.Types;
using VTS2.Base.Data;

namespace VTS2.Base.Data.RecordDefFormat {
  /// <summary>
  /// Writes and reads record schemas as XML:
  /// &lt;Record Name="Orders" Multiple="true"&gt;&lt;Field Name="Amount" Type="Decimal" Mandatory="true" /&gt;&lt;/Record&gt;.
  /// Field types are String, Boolean, Decimal, Double, Long, DateTime and Guid; a field or record
  /// may carry a Description.
  /// </summary>
  public static class SchemaXml {
    /// <summary>
    /// Writes <paramref name="a_record"/> and everything under it.
    /// </summary>
    public static void Write(XmlWriter a_writer, RecordSpec a_record) {
      ToXElement(a_record).WriteTo(a_writer);
    }

    /// <summary>
    /// The XML of <paramref name="a_record"/> and everything under it.
    /// </summary>
    public static XElement ToXElement(RecordSpec a_record) {
      var element = new XElement("Record", new XAttribute("Name", a_record.Name ?? string.Empty));
      if (a_record.Multiple) element.Add(new XAttribute("Multiple", true));
      if (a_record.Mandatory) element.Add(new XAttribute("Mandatory", true));
      AddDescription(element, a_record);
      foreach (var field in a_record.Fields) {
        var f = new XElement("Field", new XAttribute("Name", field.Name), new XAttribute("Type", field.Type.ToString()));
        if (field.Mandatory) f.Add(new XAttribute("Mandatory", true));
        AddDescription(f, field);
        element.Add(f);
      }
      foreach (var record in a_record.ChildRecords) {
        element.Add(ToXElement(record));
      }
      return element;
    }

    /// <summary>
    /// Reads a record written by <see cref="Write"/>.
    /// </summary>
    public static RecordSpec Read(XElement a_element) {
      var record = new RecordSpec {
        Name = (string)a_element.Attribute("Name"),
        Multiple = (bool?)a_element.Attribute("Multiple") ?? false,
        Mandatory = (bool?)a_element.Attribute("Mandatory") ?? false
      };
      ReadDescription(a_element, record);
      foreach (var child in a_element.Elements()) {
        if (child.Name.LocalName == "Field") {
          var field = new FieldSpec {
            Name = (string)child.Attribute("Name"),
            Type = TypeFromName((string)child.Attribute("Type")),
            Mandatory = (bool?)child.Attribute("Mandatory") ?? false
          };
          ReadDescription(child, field);
          record.Fields.Add(field);
        } else if (child.Name.LocalName == "Record") {
          record.ChildRecords.Add(Read(child));
        }
      }
      return record;
    }

    /// <summary>
    /// The type named <paramref name="a_name"/> (as <see cref="Vts2Type.ToString"/> writes it).
    /// </summary>
    public static Vts2Type TypeFromName(string a_name) {
      switch ((a_name ?? "String").Trim()) {
        case "String": return new Vts2String();
        case "Boolean": return new Vts2Boolean();
        case "Decimal": return new Vts2Decimal();
        case "Double": return new Vts2Double();
        case "Long": return new Vts2Long();
        case "DateTime": return new Vts2DateTime();
        case "Guid": return new Vts2Guid();
      }
      throw new FormatException("Unknown field type '" + a_name + "'.");
    }

    private static void AddDescription(XElement a_element, BaseSchemaObject a_object) {
      var description = a_object.GetAnnotation<ADescription>()?.Value;
      if (!string.IsNullOrEmpty(description)) {
        a_element.Add(new XAttribute("Description", description));
      }
    }

    private static void ReadDescription(XElement a_element, BaseSchemaObject a_object) {
      var description = (string)a_element.Attribute("Description");
      if (!string.IsNullOrEmpty(description)) {
        a_object.AnnotationsAdd(new ADescription(description));
      }
    }
  }
}
