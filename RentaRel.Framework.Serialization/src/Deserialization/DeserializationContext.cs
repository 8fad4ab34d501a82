/*
 * Carries the state for one deserialization run: the reader, a callback that reads a value of a
 * given type from that reader, and a data bag created with each context. The base context receives
 * the providers, the class descriptor, the extension container and the method-level objects.
 */
using System;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Common;
using System.Collections.Generic;

namespace RentaRel.Framework.Serialization.Deserialization
{
    /// <summary>
    /// Context used during deserialization.
    /// </summary>
    public sealed class DeserializationContext : BaseContext
	{
	    private readonly Object m_reader;
	    private readonly Func<Object, Type, System.Reflection.ICustomAttributeProvider, Object> m_deserializationCallback;
	    /// <summary>
	    /// Each context gets its own empty bag, so data put here during one run is not seen through
	    /// another context.
	    /// </summary>
	    private readonly DataBag m_dataBag = new DataBag();

		internal DeserializationContext(Func<Object, Type, System.Reflection.ICustomAttributeProvider, Object> a_deserializationCallback, ISerializationProviderRT[] a_deserializationProviders, ClassDescriptor a_classDescriptor,
            Object a_reader, IExtensionContainer a_extensionContainer, IDictionary<String, Object> a_methodLevelObjects)
            : base(a_deserializationProviders, a_classDescriptor, a_extensionContainer, a_methodLevelObjects)
		{
			m_reader = a_reader;
		    m_deserializationCallback = a_deserializationCallback;
		}

        public Object Deserialize(Type a_type, System.Reflection.ICustomAttributeProvider a_attributeProvider)
        {      
			// Always passes the reader captured at construction, so callers choose only the type
			// and attribute provider; a null callback makes this throw NullReferenceException.
			return m_deserializationCallback.Invoke(m_reader, a_type, a_attributeProvider);
        }

        /// <summary>
        /// Get current reader.
        /// </summary>
        public Object Reader
        {
            get { return m_reader; }
        }

        public DataBag DataBag
        {
            get { return m_dataBag; }
        }
    }
}
