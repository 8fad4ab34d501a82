using System.IO;
using System.Xml.Serialization;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Lists.ControlDefinition {
  /// <summary>
  /// The definition of a list, as stored in the version server.
  /// </summary>
  public class ListDefinition : IRightsConfigurable {
    private static readonly XmlSerializer Sm_serializer = new XmlSerializer(typeof(ListDefinition));

    /// <summary>
    /// Gets or sets the right that guards the list.
    /// </summary>
    [XmlIgnore]
    public DynamicValue<VersionId> Right { get; set; }

    /// <summary>
    /// Reads a list definition from its stored XML.
    /// </summary>
    public static ListDefinition LoadFromXml(string a_xml) {
      using (var reader = new StringReader(a_xml)) {
        return (ListDefinition)Sm_serializer.Deserialize(reader);
      }
    }
  }
}
