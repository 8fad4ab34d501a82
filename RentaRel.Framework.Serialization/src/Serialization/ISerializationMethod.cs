using System.Reflection;

namespace RentaRel.Framework.Serialization.Serialization
{
    /// <summary>
    /// Common interface for all custom serialization methods that lets
    /// user code or library core serialize a value given a subject,
    /// serializer and attribute provider.
    /// </summary>
    public interface ISerializationMethod
    {
        /// <summary>
        /// Serializes single value with given serialized which is accessible
        /// for example as a member of serializer.
        /// </summary>
        /// <param name="a_subject">Object that is going to be serialized.</param>
        /// <param name="a_writer">Writer to which object can be serialized.</param>
        /// <param name="a_attributeProvider">Attribute provider containing additional info.</param>
        void Serialize(object a_subject, object a_writer, ICustomAttributeProvider a_attributeProvider);
    }
}
