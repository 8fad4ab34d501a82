using System.Reflection;

namespace RentaRel.Framework.Serialization.Deserialization
{
    /// <summary>
    /// Generic method to specialize a value deserialization process.
    /// </summary>
    /// <param name="a_ctx">Deserialization context to use.</param>
    /// <param name="a_attributeProvider">Attribute provider for the deserialized value.</param>
    /// <returns>Deserialized value.</returns>
    internal delegate object DeserializeDelegate(DeserializationContext a_ctx, ICustomAttributeProvider a_attributeProvider);
}
