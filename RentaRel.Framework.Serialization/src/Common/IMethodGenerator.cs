using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    /// <summary>
    /// Definition of method generator. It receives information about values being serialized and
    /// returns a serialization method that is specialized for this values or <c>null</c>.
    /// </summary>
    /// <typeparam name="T">Type of method to generator (e.g. deserialization or serialization).</typeparam>
    public interface IMethodGenerator<T>
    {
        /// <summary>
        /// Returns method that will be used instead of generic algorithm for serializing
        /// given subject. Can return <c>null</c> if there is no specialized method.
        /// </summary>
        /// <param name="a_type">Type of serialized value.</param>
        /// <param name="a_attributeProvider">Object containing custom attributes to get additional info.</param>
        /// <returns>Serialization method or <c>null</c>.</returns>
        T GenerateMethod(System.Type a_type, ICustomAttributeProvider a_attributeProvider);
    }
}
