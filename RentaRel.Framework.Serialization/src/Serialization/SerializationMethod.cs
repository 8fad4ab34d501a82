/*
 * Binds a compiled SerializeDelegate to a context factory and a class descriptor; each Serialize
 * call builds a context around the given writer and runs the delegate with the subject, that
 * context and the attribute provider.
 */
using System;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.Serialization
{
  internal sealed class SerializationMethod : ISerializationMethod
  {
    private readonly SerializeDelegate m_algorithm;
    private readonly SerializationContextFactory m_serializationContextFactory;
    private readonly ClassDescriptor m_classDescriptor;

    public SerializationMethod(SerializeDelegate a_algorithm, SerializationContextFactory a_serializationContextFactory, ClassDescriptor a_classDescriptor)
    {
      m_algorithm = a_algorithm;
      m_serializationContextFactory = a_serializationContextFactory;
      m_classDescriptor = a_classDescriptor;
    }

    public void Serialize(Object a_subject, Object a_writer, ICustomAttributeProvider a_attributeProvider)
    {
	    // A new context is created on every call, so no context state carries over between calls.
	    m_algorithm(a_subject, m_serializationContextFactory.CreateContext (a_writer, m_classDescriptor), a_attributeProvider);
    }
  }
}
