using System.Reflection;

namespace RentaRel.Framework.Serialization.Serialization
{
    /// <summary>
    /// Generic method to specialize a value serialization process.
    /// Receives a subject to serialize, a serialization context with all the info
    /// related to given serialization process (such as used serializer, serialized graph,
    /// used methods, etc.) and a attribute provider that provides all the attributes of source code
    /// on which this value from is defined.
    /// </summary>
    /// <param name="a_subject">A value to serialize.</param>
    /// <param name="a_ctx">Serialization context to use.</param>
    /// <param name="a_attributeProvider">Attribute provider for <paramref name="a_subject"/>.</param>
    internal delegate void SerializeDelegate(object a_subject, SerializationContext a_ctx, ICustomAttributeProvider a_attributeProvider);
}
