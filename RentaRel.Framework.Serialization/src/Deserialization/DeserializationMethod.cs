/*
 * Binds a generated deserialization delegate to a context factory and a class descriptor, so
 * callers need to supply only a reader and an attribute provider.
 */
using System;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.Deserialization
{
	/// <summary>
	/// Representation of deserialization method containing generated, deserialization method.
	/// <see cref="IDeserializationMethod"/>.
	/// </summary>
	internal sealed class DeserializationMethod : IDeserializationMethod
	{
		private readonly DeserializeDelegate m_algorithm;

		private readonly DeserializationContextFactory m_deserializationContextFactory;

		private readonly ClassDescriptor m_classDescriptor;

        public DeserializationMethod(DeserializeDelegate a_algorithm, DeserializationContextFactory a_deserializationContextFactory, ClassDescriptor a_classDescriptor)
		{
			m_algorithm = a_algorithm;
			m_deserializationContextFactory = a_deserializationContextFactory;
			m_classDescriptor = a_classDescriptor;
		}

        public Object Deserialize(Object a_reader, System.Reflection.ICustomAttributeProvider a_attributeProvider)
        {
            // A new context, and with it a new data bag and new providers, is created before the
            // delegate runs on every call, so that state does not carry over between calls.
            return m_algorithm.Invoke(m_deserializationContextFactory.CreateContext(a_reader, m_classDescriptor), a_attributeProvider);
        }
	}
}
