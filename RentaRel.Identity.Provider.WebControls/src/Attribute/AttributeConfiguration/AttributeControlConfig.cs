/*
 * Reads a custom configuration section that maps type names to Guids and descriptions, names a
 * service binding and sets an extensions directory. The configuration system calls Create with the
 * section's XML, which builds a populated instance. The static members fetch that instance through
 * ConfigurationManager.GetSection under the section name and read its fields. Any parsing failure
 * is wrapped in AttributeControlConfigException, and GetGuid and DirectoryExtensions throw that
 * type when no section is found.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;

namespace RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration
{
    public class AttributeControlConfig : IConfigurationSectionHandler
    {
        /// <summary>
        /// The static accessors look the handler's result up by this section name.
        /// </summary>
        private const string Section = "attributeControlConfig";
        private const string ServiceBindingNameElement = "serviceBindingName";
        private const string MappingsElement = "mappings";
        private const string AddElement = "add";
        private const string TypeElement = "type";
        private const string GuidElement = "guid";
        private const string DescriptionElement = "description";
        private const string Directory = "DirectoryExtensions";
        /// <summary>
        /// Keeps the value Extensions when the section has no DirectoryExtensions element.
        /// </summary>
        private readonly string m_directory = "Extensions";
        private readonly string m_serviceBindingName;
        /// <summary>
        /// The three dictionaries are created together, and only when a mappings element exists.
        /// </summary>
        private readonly IDictionary<Guid, string> m_guidType;
        private readonly IDictionary<Guid, string> m_guidDescription;
        private readonly IDictionary<string, Guid> m_typeGuid;

        /// <summary>
        /// Leaves the binding name and the dictionaries null and the directory at Extensions.
        /// </summary>
        internal AttributeControlConfig() { }

        internal AttributeControlConfig(object a_parent, object a_configContext, XmlNode a_section)
        {
            try
            {
                // The XmlNode indexer returns the first child element with that name, or null when
                // there is none.
                var serviceBindingName = a_section[ServiceBindingNameElement];
                if (serviceBindingName != null)
                    m_serviceBindingName = serviceBindingName.InnerText;

                var mappings = a_section[MappingsElement];
                if (mappings != null)
                {
                    m_typeGuid = new Dictionary<string, Guid>();
                    m_guidType = new Dictionary<Guid, string>();
                    m_guidDescription = new Dictionary<Guid, string>();
                    foreach (XmlNode node in mappings.ChildNodes)
                    {
                        // Skips comments, whitespace and other non-element children of mappings.
                        if (node.NodeType != XmlNodeType.Element)
                            continue;
                        // Every child element needs type and guid attributes. A repeated type or guid
                        // makes Add throw, and the error is rethrown as
                        // AttributeControlConfigException. A missing description is stored as an
                        // empty string.
                        string type = node.Attributes[TypeElement].InnerText;
                        Guid guid = new Guid(node.Attributes[GuidElement].InnerText);
                        m_typeGuid.Add(type, guid);
                        m_guidType.Add(guid, type);
                        m_guidDescription.Add(guid, node.Attributes[DescriptionElement] != null ? node.Attributes[DescriptionElement].InnerText : "");
                    }
                }

                var dirExtensions = a_section[Directory];
                if (dirExtensions != null)
                    m_directory = dirExtensions.InnerText;
            }
            catch (Exception e)
            {
                // Only the message is carried over into the new exception; the original exception
                // type is not.
                throw new AttributeControlConfigException(e.Message);
            }
        }

        public object Create(object a_parent, object a_configContext, XmlNode a_section)
        {
            return new AttributeControlConfig(a_parent, a_configContext, a_section);
        }

        public static string ServiceBindingName
        {
            get
            {
                // Returns an empty string, rather than throwing, when the section is not found.
                var config = ConfigurationManager.GetSection(Section) as AttributeControlConfig;
                if (config != null)
                    return config.m_serviceBindingName;
                else
                    return "";
            }
        }

        public static Guid GetGuid(Type a_type)
        {
            var config = ConfigurationManager.GetSection(Section) as AttributeControlConfig;
            if (config != null)
            {
                // Keys are full type names, so a type Foo in namespace A.B is looked up as
                // "A.B.Foo".
                if (config.m_typeGuid.ContainsKey(a_type.FullName))
                {
                    return config.m_typeGuid[a_type.FullName];
                }
            }
            // A missing section and an unmapped type both end here, with an empty message.
            throw new AttributeControlConfigException("");
        }

        public static string DirectoryExtensions
        {
            get
            {
                var config = ConfigurationManager.GetSection(Section) as AttributeControlConfig;
                if (config != null)
                    return config.m_directory;
                else
                    throw new AttributeControlConfigException("");
            }
        }
    }

    public class AttributeControlConfigException : Exception
    {
        public string ErrorMessage { get; set; }

        public AttributeControlConfigException(string a_error)
        {
            // The text is kept in ErrorMessage; the base exception's Message is not given it.
            ErrorMessage = a_error;
        }
    }
}
