/*
 * Builds deserialization contexts from a fixed set of provider ids. The Builder takes the
 * deserialization callback plus the plug-in repository, extension container and method-level
 * objects. Its CreateFactory hands these, with the collected provider ids as a read-only
 * collection, to the private constructor. CreateContext then pairs a reader and class descriptor
 * with freshly created providers and the same callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.Repository;

namespace RentaRel.Framework.Serialization.Deserialization
{
    /// <summary>
    /// Factory for deserialization context.
    /// </summary>
    public class DeserializationContextFactory : BaseContextFactory<DeserializationContext>
	{
	    /// <summary>
	    /// Passed unchanged into every context this factory creates.
	    /// </summary>
	    private readonly Func<Object, Type, System.Reflection.ICustomAttributeProvider, Object> m_deserializationCallback; 

        #region public class Builder

        public new class Builder : BaseContextFactory<DeserializationContext>.BaseBuilder<DeserializationContextFactory>
		{
			private readonly Func<Object, Type, System.Reflection.ICustomAttributeProvider, Object> m_deserializationCallback;

            public Builder(Func<Object, Type, System.Reflection.ICustomAttributeProvider, Object> a_deserializationCallback, IRunTimePlugInRepository a_runTimePlugInRepository, 
                IExtensionContainer a_extensionContainer, IDictionary<String, Object> a_methodLevelObjects)
                : base(a_runTimePlugInRepository, a_extensionContainer, a_methodLevelObjects)
			{
				m_deserializationCallback = a_deserializationCallback;
			}

			public override DeserializationContextFactory CreateFactory()
			{
                // ReadOnlyCollection wraps the id list, so the factory cannot change the ids
                // through it.
                return new DeserializationContextFactory(m_deserializationCallback, RunTimePlugInRepository,
                    new System.Collections.ObjectModel.ReadOnlyCollection<Int32>(SerializationProviderIds), 
                    ExtensionContainer, MethodLevelObjects);
			}
		}

		#endregion

        private DeserializationContextFactory(Func<Object, Type, System.Reflection.ICustomAttributeProvider, Object> a_deserializationCallback, IRunTimePlugInRepository a_runTimePlugInRepository,
            System.Collections.ObjectModel.ReadOnlyCollection<Int32> a_serializationProviderIds, IExtensionContainer a_extensionContainer, IDictionary<String, Object> a_methodLevelObjects)
            : base(a_runTimePlugInRepository, a_serializationProviderIds, a_extensionContainer, a_methodLevelObjects)
		{
			m_deserializationCallback = a_deserializationCallback;
		}

		public override DeserializationContext CreateContext(Object a_reader, ClassDescriptor a_classDescriptor)
        {
            // Creates a new provider instance per id on every call, in id order, so contexts never
            // share provider objects; for ids [3, 7] each call creates two providers, and an empty
            // id list gives an empty array.
            var deserilaizationProviders = SerializationProviderIds.Select(a_sp => RunTimePlugInRepository.CreateSerializationProvider(a_sp)).ToArray();
			return new DeserializationContext(m_deserializationCallback, deserilaizationProviders, a_classDescriptor, a_reader, ExtensionContainer, MethodLevelObjects);
		}
	}
}
