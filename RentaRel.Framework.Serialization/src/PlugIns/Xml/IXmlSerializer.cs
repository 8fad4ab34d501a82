using System;
using System.Xml;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
    /// <summary>
    /// The generic Deserialize is the typed form of the Type-based overload.
    /// </summary>
    public interface IXmlSerializer
    {
        void Serialize(object a_value, XmlWriter a_writer);

        T Deserialize<T>(XmlReader a_reader);

        object Deserialize(XmlReader a_reader, Type a_type);

        /// <summary>
        /// Writes the value inside its own element that names its type in the "type" attribute, so
        /// it can be read back by DeserializeWithType without knowing the type.
        /// </summary>
        void SerializeWithType(object a_value, XmlWriter a_writer);

        /// <summary>
        /// Reads the element at the reader whose "type" attribute names the type to deserialize.
        /// </summary>
        object DeserializeWithType(XmlReader a_reader);
    }
}
