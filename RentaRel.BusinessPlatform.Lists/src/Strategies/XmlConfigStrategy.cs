using System.Xml.Linq;

namespace RentaRel.BusinessPlatform.Lists.Strategies {
  /// <summary>
  /// The configuration of a filter controller, read from its XML.
  /// </summary>
  public class XmlConfigStrategy {
    private XmlConfigStrategy(XDocument a_document) {
      Document = a_document;
    }

    /// <summary>
    /// Gets the parsed configuration.
    /// </summary>
    public XDocument Document { get; }

    /// <summary>
    /// Reads the configuration from its XML text.
    /// </summary>
    public static XmlConfigStrategy CreateInstance(string a_xmlConfig) {
      return new XmlConfigStrategy(XDocument.Parse(a_xmlConfig));
    }
  }
}
