/*
 * Front end for deserialization: builds the plug-in repository, puts an XmlSerializable generator
 * and a DeserializationMethodGenerator behind a combined generator, and asks a MethodRepository
 * for a method per type and attribute provider. Top-level calls and nested ones from generated
 * code, which come through the DeserializeInner callback, share one path that passes the reader
 * through the reader-creator function before running the method.
 */
using System;
using System.Linq;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.Repository;
using Enumerable = System.Linq.Enumerable;

namespace RentaRel.Framework.Serialization.Deserialization
{
    public sealed class Deserializer : IDisposable
    {
        private readonly PlugInRepository m_plugInRepository;
        private readonly Func<object, object> m_internalReaderCreator;

        private MethodRepository<IDeserializationMethod> m_methodCache;

        /// <summary>
        /// The one repository built in the constructor is exposed under both interfaces.
        /// </summary>
        internal IRunTimePlugInRepository RunTimePlugIns
        {
            get { return m_plugInRepository; }
        }
        internal ICompileTimePlugInRepository CompileTimePlugIns
        {
            get { return m_plugInRepository; }
        }


        public Deserializer(PlugInRepository.Builder a_plugInRepositoryBuilder, IExtensionContainer a_extensionContainer,
            Func<object, object> a_internalReaderCreator)
        {
            if (a_plugInRepositoryBuilder == null)
                throw new ArgumentNullException("a_plugInRepositoryBuilder",
                    "Budowniczy repozytorium wtyczek nie może być null-em.");
            if (a_extensionContainer == null)
                throw new ArgumentNullException("a_extensionContainer", "Kontener rozszerzeń nie może być null-em.");
            // With no creator given, an identity function is used, so the reader reaches the
            // generated method unchanged.
            m_internalReaderCreator = a_internalReaderCreator ?? (x => x);

            m_plugInRepository = a_plugInRepositoryBuilder.Build(a_extensionContainer);

            IMethodGenerator<IDeserializationMethod> xmlSerializableGenerator = new XmlSerializableMethodGenerator();
            // DeserializeInner is passed as the callback so generated code can deserialize nested
            // values through the same method repository.
            IMethodGenerator<IDeserializationMethod> deserializationMethodGenerator = new DeserializationMethodGenerator(CompileTimePlugIns, RunTimePlugIns,
                a_extensionContainer, DeserializeInner);
            // The XmlSerializable generator is listed before the general
            // DeserializationMethodGenerator.
            var combinedMethodGenerator = new CombinedMethodGenerator<IDeserializationMethod>(new[]
            {
                xmlSerializableGenerator,
                deserializationMethodGenerator
            });

            m_methodCache = new MethodRepository<IDeserializationMethod>(combinedMethodGenerator);
        }

        public object Deserialize(Type a_type, object a_reader)
        {
            // A top-level call has no member attributes, so the attribute provider is null.
            return DeserializeInner(a_reader, a_type, null);
        }

        private object DeserializeInner(object a_reader, Type a_type, ICustomAttributeProvider a_attributeProvider)
        {
            var deserializationMethod = m_methodCache.GenerateMethod(a_type, a_attributeProvider);
            return deserializationMethod.Deserialize(m_internalReaderCreator(a_reader), a_attributeProvider);
        }

        public void Dispose()
        {
            // Releases the method repository built in the constructor.
            m_methodCache.Dispose();
        }
    }
}
