using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace Attribute.ServiceLayer.Utils.Designer
{
    /// <summary>
    /// Opisuje grupowanie atrybutów.
    /// </summary>
    [XmlType("attribute")]
    public class AttributeInfo
    {
        /// <summary>
        /// Tworzy nową instację obiektu <see cref="AttributeInfo"/>.
        /// </summary>
        public AttributeInfo()
        {
        }

        /// <summary>
        /// Tworzy nową instację obiektu <see cref="AttributeInfo"/>.
        /// </summary>
        /// <param name="name">Nazwa atrybutu.</param>
        public AttributeInfo(string name)
        {
            // Serialized as the name attribute of an attribute element.
            Name = name;
        }

        /// <summary>
        /// Nazwa atrybutu.
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Definiuje kolumnę ustawień atrybutów.
    /// </summary>
    [XmlType("column")]
    public class Column
    {
        /// <summary>
        /// Tworzy nową instancję kolekcji atrybutów kolumny.
        /// </summary>
        public Column()
        {
            // The collection is created here because the property has no setter; XmlSerializer
            // fills it in place on reading.
            Attributes = new Collection<AttributeInfo>();
        }

        /// <summary>
        /// Kolekcja atrybutów kolumny.
        /// </summary>
        [XmlArray("attributes")]
        public Collection<AttributeInfo> Attributes { get; }
    }

    /// <summary>
    /// Definiuje węzeł ustawień atrybutów.
    /// </summary>
    [XmlInclude(typeof(NonGroupingElement))]
    [XmlInclude(typeof(GroupingElement))]
    [XmlType("element")]
    public abstract class Element
    {
        /// <summary>
        /// Tworzy nową instancję kolekcji kolumn ustawień atrybutów.
        /// </summary>
        protected Element()
        {
            // Getter-only like the other collections, so it must be created in the constructor to
            // be non-null after deserialization.
            Columns = new Collection<Column>();
        }

        /// <summary>
        /// Kolumny ustawień atrybutów.
        /// </summary>
        [XmlArray("columns")]
        public Collection<Column> Columns { get; }
    }

    /// <summary>
    /// Definiuje grupowanie atrybutów.
    /// </summary>
    public class GroupingElement : Element
    {
        /// <summary>
        /// Tworzy nową instację obiektu <see cref="GroupingElement"/>.
        /// </summary>
        public GroupingElement()
        {
        }

        /// <summary>
        /// Tworzy nową instację obiektu <see cref="GroupingElement"/>.
        /// </summary>
        /// <param name="groupName">Nazwa grupy.</param>
        public GroupingElement(string groupName)
        {
            GroupName = groupName;
        }

        /// <summary>
        /// Nazwa grupy.
        /// </summary>
        [XmlAttribute("groupName")]
        public string GroupName { get; set; }
    }

    /// <summary>
    /// Definiuje ustawienia atrybutów i ich koordynatów.
    /// </summary>
    [XmlRoot("layout")]
    public class Layout
    {
        /// <summary>
        /// Tworzy nową instancję kolekcji węzłów ustawień atrybutów.
        /// </summary>
        public Layout()
        {
            // The root collection is always non-null; an empty layout serializes as an empty
            // elements node.
            Elements = new Collection<Element>();
        }

        /// <summary>
        /// Węzły ustawień atrybutów.
        /// </summary>
        [XmlArray("elements")]
        public Collection<Element> Elements { get; }
    }

    /// <summary>
    /// Definiuje gotowe rozłożenie atrybutów.
    /// </summary>
    public class NonGroupingElement : Element
    {
        /// <summary>
        /// Tworzy nową instację obiektu <see cref="NonGroupingElement"/>.
        /// </summary>
        public NonGroupingElement()
        {
        }
    }
}
