/*
 * Supplies serialization and deserialization methods for types implementing IXmlSerializable, and
 * returns null for any other type. One stateless Serializer is shared by all types, while each
 * deserializer request builds one bound to the requested type.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.Deserialization;
using RentaRel.Framework.Serialization.Serialization;
using IDeserializationMethod = RentaRel.Framework.Serialization.Deserialization.IDeserializationMethod;

namespace RentaRel.Framework.Serialization.Common
{
    public class XmlSerializableMethodGenerator : IMethodGenerator<ISerializationMethod>, IMethodGenerator<IDeserializationMethod>
    {
        ISerializationMethod IMethodGenerator<ISerializationMethod>.GenerateMethod(Type type, ICustomAttributeProvider attributeProvider)
        {
            // The attribute provider is ignored; only the type decides.
            if (!XmlSerializable.IsAssignableFrom(type))
            {
                return null;
            }
            return Instance;
        }

        IDeserializationMethod IMethodGenerator<IDeserializationMethod>.GenerateMethod(Type type, ICustomAttributeProvider attributeProvider)
        {
            if (!XmlSerializable.IsAssignableFrom(type))
            {
                return null;
            }
            return new Deserializer(type);
        }


        private static readonly Serializer Instance = new Serializer();

        private static readonly Type XmlSerializable = typeof(IXmlSerializable);

        private class Serializer : ISerializationMethod
        {
            /// <summary>
            /// The writer must be an XmlWriter; anything else makes the cast throw
            /// InvalidCastException.
            /// </summary>
            public void Serialize(object subject, object writer, ICustomAttributeProvider attributeProvider)
            {
                ((IXmlSerializable)subject).WriteXml((XmlWriter)writer);
            }
        }

        private class Deserializer : IDeserializationMethod
        {
            private readonly Type _type;

            public Deserializer(Type type)
            {
                _type = type;
            }

            public object Deserialize(object reader, ICustomAttributeProvider attributeProvider)
            {
                // The type needs a public parameterless constructor, otherwise
                // Activator.CreateInstance throws MissingMethodException.
                var value = (IXmlSerializable)Activator.CreateInstance(_type);

                var typedReader = (XmlBufferedReader)reader;

                // ReadXml gets a fresh reader over only the text ReadToEndElement returns, so it
                // cannot read past that element into the outer stream.
                var scopeReader = new StringReader(typedReader.ReadToEndElement());
                var newReader = XmlReader.Create(scopeReader, typedReader.CopySettings());
                // Skips any declaration and whitespace so ReadXml starts on the first content
                // node.
                newReader.MoveToContent();

                value.ReadXml(newReader);

                return value;
            }
        }
    }
}
