using System.Reflection;

namespace RentaRel.Framework.Serialization.Deserialization
{
    /// <summary>
    /// Common interface for all custom deserialization methods that lets
    /// user code or library core to deserialize the value given a deserilizer and
    /// attribute provider.
    /// </summary>
    public interface IDeserializationMethod
    {
        /// <summary>
        /// Deserializes single value from given reader object.
        /// </summary>
        /// <param name="a_reader">Reader from which value can be deserialized.</param>
        /// <param name="a_attributeProvider">Attribute provider containing additional info.</param>
        /// <returns>Deserialized value.</returns>
        object Deserialize(object a_reader, ICustomAttributeProvider a_attributeProvider);
    }
}
