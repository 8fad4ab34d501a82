/*
 * Caches generated methods keyed by a type plus an optional attribute provider, and calls the
 * wrapped generator only on a cache miss. Keys compare both parts with Equals, and a null provider
 * matches only another null.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace RentaRel.Framework.Serialization.Common
{
    public sealed class MethodRepository<T> : IDisposable
    {
        private readonly IMethodGenerator<T> m_methodGenerator;
        private ConcurrentDictionary<KeyType, T> m_cache = new ConcurrentDictionary<KeyType, T>();

        public MethodRepository(IMethodGenerator<T> a_methodGenerator)
        {
            m_methodGenerator = a_methodGenerator;
        }

        public T GenerateMethod(Type a_type, ICustomAttributeProvider a_attributeProvider)
        {
            KeyType key = new KeyType(a_type, a_attributeProvider);

            // When threads race on the same key, GetOrAdd can run the generator more than once.
            // Only one result is stored, and every caller gets that stored value.
            return m_cache.GetOrAdd(key, k => m_methodGenerator.GenerateMethod(a_type, a_attributeProvider));
        }

        private struct KeyType
        {
            private readonly Type                     m_type;
            private readonly ICustomAttributeProvider m_attributeProvider;

            public KeyType(Type a_type, ICustomAttributeProvider a_attributeProvider)
            {
                m_type                  = a_type;
                m_attributeProvider     = a_attributeProvider;
            }

            /// <summary>
            /// XOR of both hashes, or just the type hash when there is no provider. For example, a
            /// type hash of 6 with a provider hash of 3 gives 5; with a null provider it stays 6.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = m_type.GetHashCode();

                if (m_attributeProvider != null)
                    hash ^= m_attributeProvider.GetHashCode();

                return hash;
            }

            public override bool Equals(Object a_object)
            {
                if (a_object is KeyType)
                {
                    KeyType l_other = (KeyType)a_object;

                    // The types must be equal, and the providers must be either both null or both
                    // non-null and equal, matching the null handling in GetHashCode.
                    return m_type.Equals(l_other.m_type) && 
                           ((m_attributeProvider == null && l_other.m_attributeProvider == null) ||
                            (m_attributeProvider != null && l_other.m_attributeProvider != null && m_attributeProvider.Equals(l_other.m_attributeProvider)));
                }

                else
                {
                    return false;
                }
            }

            public static bool operator ==(KeyType a_first, KeyType a_second)
            {
                return (object)a_first != null && a_first.Equals(a_second);
            }

            public static bool operator !=(KeyType a_first, KeyType a_second)
            {
                return !(a_first == a_second);
            }
        }

        public void Dispose()
        {
            // empty
        }
    }
}
