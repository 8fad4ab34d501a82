/*
 * Parses an XML configuration once at construction into a read-only XPath document and answers
 * appSettings lookups from it. The reader ignores DTDs, resolves no external resources and closes
 * its input, so a stream passed in is closed when the constructor returns.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.XPath;

// ReSharper disable once CheckNamespace
namespace RentaRel.Framework.Environment
{
  [Obsolete("Korzystać z provider'a ...")]
  public class ConfigurationReader
  {
    private readonly XPathNavigator m_xnavig;

    public ConfigurationReader(string a_uri)
    {
      using (var reader = XmlReader.Create(a_uri, CreateReaderSettings()))
      {
        var xdoc = new XPathDocument(reader);
        m_xnavig = xdoc.CreateNavigator();
      }
    }

    public ConfigurationReader(Stream a_fileStream)
    {
      using (var reader = XmlReader.Create(a_fileStream, CreateReaderSettings()))
      {
        var xdoc = new XPathDocument(reader);
        m_xnavig = xdoc.CreateNavigator();
      }
    }

    private static XmlReaderSettings CreateReaderSettings()
    {
      return new XmlReaderSettings
      {
        DtdProcessing = DtdProcessing.Ignore,
        XmlResolver = null,
        CloseInput = true
      };
    }

    public string ReadValue(string a_appSettingsKey)
    {
      XPathNodeIterator iterator = m_xnavig.Select("//configuration/appSettings/add");
      while (iterator.MoveNext())
      {
        iterator.Current.MoveToAttribute("key","");
        if (iterator.Current.Value == a_appSettingsKey)
        {
          // MoveToAttribute left the navigator on the key attribute, so it must go back to the add
          // element before the value attribute can be reached. The first matching key wins; no
          // match returns null.
          iterator.Current.MoveToParent();
          iterator.Current.MoveToAttribute("value", "");
          return iterator.Current.Value;
        }
      }

      return null;
    }
  }
}
