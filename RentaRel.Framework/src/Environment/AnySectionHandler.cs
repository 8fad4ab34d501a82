/*
 * Keeps a configuration section's raw XML node and turns its inner XML into an object with
 * XmlSerializer. Create is called by the configuration system and returns a new handler holding
 * the section. Callers then use its Deserialize overloads, which all read Section.InnerXml and end
 * in the static Deserialize. Section must be set first, because the parameterless instance leaves
 * it null.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RentaRel.Framework.Environment
{
  public class AnySectionHandler : IConfigurationSectionHandler
  {
    public XmlNode Section { get; set; }

    public AnySectionHandler()
    {
    }

    private AnySectionHandler(object parent, object configContext, XmlNode section)
    {
      Section = section;
    }

    public object Create(object a_parent, object a_configContext, XmlNode a_section)
    {
      return new AnySectionHandler(a_parent, a_configContext, a_section);
    }

    /// <summary>
    /// Always wraps the XML in a root element, unlike the Type-only overload, which passes the
    /// inner XML as it is.
    /// </summary>
    public T Deserialize<T>() where T : class, new()
    {
      return Deserialize(typeof (T), true) as T;
    }

    public T Deserialize<T>(bool a_addRootElement) where T : class, new()
    {
      return Deserialize(typeof (T), Section.InnerXml, a_addRootElement) as T;
    }

    public object Deserialize( Type a_type)
    {
      return Deserialize(a_type, Section.InnerXml, false);
    }

    public object Deserialize(Type a_type, bool a_addRootElement)
    {
      return Deserialize(a_type, Section.InnerXml, a_addRootElement);
    }

    /// <summary>
    /// The root name is the type name unless an XmlRootAttribute, including an inherited one, gives
    /// a name. For example, [XmlRoot("cfg", Namespace="urn:x")] around "&lt;a/&gt;" yields &lt;cfg
    /// xmlns="urn:x"&gt;&lt;a/&gt;&lt;/cfg&gt;. Only NotSupportedException becomes null; other
    /// serializer exceptions propagate.
    /// </summary>
    public static object Deserialize(Type a_type, string a_innerXml, bool a_addRootElement)
    {
      string name;

      if(a_addRootElement)
      {
        var l_rootname = a_type.Name;
        string l_rootns = null;
        var l_attrs = a_type.GetCustomAttributes(true);
        foreach (var attr in l_attrs)
        {
          if (attr is XmlRootAttribute rootAttr)
          {
            if (!string.IsNullOrEmpty(rootAttr.ElementName))
              l_rootname  = rootAttr.ElementName;
            l_rootns = rootAttr.Namespace;
          }
        }
        name = "<"+l_rootname+(string.IsNullOrEmpty(l_rootns) ? "" : " xmlns=\""+l_rootns+"\"")+">" + a_innerXml + "</"+l_rootname+">";
      }
      else
      {
        name = a_innerXml;
      }
      try
      {
        var l_serializer = new XmlSerializer(a_type);
        return l_serializer.Deserialize(new StringReader(name));
      }
      catch(NotSupportedException)
      {
        // If Serializer is not supported return null;
        return null;
      }
    }

  }
}
