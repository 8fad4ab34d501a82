/*
 * Holds the state that generated serialization code reads at run time: runtime serialization
 * providers looked up by position, the class descriptor, the extension container and objects
 * stored by plug-ins under string ids. All four are set once by the internal constructor and only
 * read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.Common
{
    public abstract class BaseContext
    {
        #region pola prywatne

        private readonly ISerializationProviderRT[] m_serializationProviders;
        private readonly ClassDescriptor            m_classDescriptor;
        private readonly IExtensionContainer        m_extensionContainer;
        private readonly IDictionary<string, Object> m_methodLevelObjects;

        #endregion

        internal BaseContext(
            ISerializationProviderRT[] a_serializationProviders,
            ClassDescriptor         a_classDescriptor,
            IExtensionContainer    a_extensionContainer,
            IDictionary<String, Object> a_methodLevelObjects
        )
        {
            m_serializationProviders    = a_serializationProviders;
            m_classDescriptor           = a_classDescriptor;
            m_extensionContainer        = a_extensionContainer;
            m_methodLevelObjects        = a_methodLevelObjects;
        }
        
        #region properties

        public IExtensionContainer Extensions
        {
            get
            {
                return m_extensionContainer;
            }
        }

        /// <summary>
        /// Uses the dictionary indexer, so an id that was never stored throws KeyNotFoundException
        /// instead of returning null.
        /// </summary>
        public Object GetMethodLevelObject(String a_uniqueId)
        {
            return m_methodLevelObjects[a_uniqueId];
        }

        /// <summary>
        /// In generated code the index comes from RegisterRequiresSerializationProvider; an index
        /// outside the array throws IndexOutOfRangeException.
        /// </summary>
        public ISerializationProviderRT GetSerializationProvider(int a_index)
        {
            return m_serializationProviders[a_index];
        }
        
        public ClassDescriptor Descriptor { [DebuggerStepThrough] get { return m_classDescriptor; }}

        #endregion
    }
}
