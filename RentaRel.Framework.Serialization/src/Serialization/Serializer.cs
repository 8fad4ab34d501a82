/*
 * Serializes any object. It builds the plug-in repository, asks XmlSerializableMethodGenerator
 * before SerializationMethodGenerator through the combined generator, and caches their output by
 * runtime type and attribute provider. Both Serialize and the callback given to the generator go
 * through SerializeInner, so a type's method is generated on first use and then reused from the
 * cache.
 */
using System;
using System.Reflection;

using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;

namespace RentaRel.Framework.Serialization.Serialization
{
    public sealed class Serializer : IDisposable
    {
        #region pola prywatne

        private readonly PlugInRepository m_plugInRepository;
        private MethodRepository<ISerializationMethod> m_methodRepository;

        #endregion

        #region ctor-y
        
        public Serializer(
            PlugInRepository.Builder a_plugInRepositoryBuilder,
            IExtensionContainer       a_extensionContainer
        )
        {
            if (a_plugInRepositoryBuilder == null)
                throw new ArgumentNullException("a_plugInRepositoryBuilder", "Budowniczy repozytorium wtyczek nie może być null-em.");
                
            if (a_extensionContainer == null)
                throw new ArgumentNullException("a_extensionContainer", "Kontener rozszerzeń nie może być null-em.");
    
            // The same built repository is passed below as both the compile-time and the runtime
            // plug-in repository.
            m_plugInRepository = a_plugInRepositoryBuilder.Build(a_extensionContainer);

            IMethodGenerator<ISerializationMethod> xmlSerializableMethodGenerator = new XmlSerializableMethodGenerator();

            // The callback routes back into SerializeInner, so any serialization started through
            // it uses this same cache and the same generators.
            IMethodGenerator<ISerializationMethod> serializationMethodGenerator = new SerializationMethodGenerator(
                m_plugInRepository,
                m_plugInRepository,
                a_extensionContainer,
                (object a_value, object a_writer, ICustomAttributeProvider a_attributeProvider) => SerializeInner(a_value, a_writer, a_attributeProvider)
            );
            
            IMethodGenerator<ISerializationMethod> combinedGenerator = new CombinedMethodGenerator<ISerializationMethod>(
                xmlSerializableMethodGenerator,
                serializationMethodGenerator
            );

            m_methodRepository = new MethodRepository<ISerializationMethod>(combinedGenerator);
        }

        #endregion

        #region metody publiczne

        public void Serialize(Object a_value, Object a_writer)
        {
            SerializeInner(a_value, a_writer, null);
        }

        private void SerializeInner(object a_value, object a_writer, ICustomAttributeProvider a_attributeProvider)
        {
            // The method is chosen by the value's runtime type, not its declared type, so a null
            // value throws NullReferenceException here. A top-level Serialize call passes a null
            // attribute provider.
            m_methodRepository.GenerateMethod(a_value.GetType(), a_attributeProvider).Serialize(a_value, a_writer, a_attributeProvider);
        }

        #endregion
        
        #region implementacja interfejsu 'IDisposable'

        public void Dispose()
        {
            m_methodRepository.Dispose();
        }

        #endregion
    }
}
