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
    }
}
