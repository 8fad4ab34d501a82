using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Cache z nazwami elementów, renderowanym typem
	/// </summary>
	public sealed class XmlElementNamesCache
	{
		/// <summary>
		/// Informacje o nazwie elementu
		/// </summary>
		public struct ElementNameInfo
		{
			private readonly string m_localName;
			private readonly string m_nameSpace;
			private readonly string m_type;

			/// <summary>
			/// Pobiera nazwę elementu
			/// </summary>
			public string LocalName { get { return m_localName; } }

			/// <summary>
			/// Pobiera namespace (serializowany jako atrybut xmlns="...")
			/// </summary>
			public string NameSpace { get { return m_nameSpace; } }

			/// <summary>
			/// Type name written for the item, or null when an item attribute supplied the element
			/// name.
			/// </summary>
			public string Type { get { return m_type; } }

			public ElementNameInfo(string a_localName, string a_nameSpace, string a_type)
			{
				m_localName = a_localName;
				m_nameSpace = a_nameSpace;
				m_type = a_type;
			}
		}

		private readonly ConcurrentDictionary<KeyType, ElementNameInfo> m_cache = new ConcurrentDictionary<KeyType, ElementNameInfo>();

		/// <summary>
		/// Próńje pobrać ElementNameInfo z cache, jeżeli nie ma tworzy go funkcją
		/// </summary>
		/// <param name="a_type">Typ serializowanej/deserilizowanej wartości</param>
		/// <param name="a_member">Serializowana/deserializowana właściwość</param>
		/// <param name="a_attributeProvider">Atrybuty</param>
		/// <param name="a_elementFactory">Funkcja tworzy ElementNameInfo jeżeli nie ma taniej w cache</param>
		/// <returns>Informacje o nazwie elementu</returns>
		public ElementNameInfo GetOrAdd(Type a_type, MemberInfo a_member, ICustomAttributeProvider a_attributeProvider, Func<ElementNameInfo> a_elementFactory)
		{
			// The factory may run more than once when threads race on one key, but only one result
			// is kept, so it must return the same value each time.
			return m_cache.GetOrAdd(new KeyType(a_type, a_member, a_attributeProvider), (k) => a_elementFactory());
		}

		/// <summary>
		/// Próbuje pobrać z cache
		/// </summary>
		/// <param name="a_type">Typ serializowanej/deserializowanej wartości</param>
		/// <param name="a_member">Serializowana/deserializowana właściwość</param>
		/// <param name="a_attributeProvider">Atrybuty serializowanego/deserializowanego memeber</param>
		/// <param name="a_localName">(out) nazwa elementu</param>
		/// <param name="a_nameSpace">(out) namespace elementu</param>
		/// <param name="a_renderedType">(out) wyrenderowany typ</param>
		/// <returns>True jeżeli udało się pobrać wartości z cache</returns>
		[Obsolete("Use GetOrAdd")]
		public bool TryGetValue(Type a_type, MemberInfo a_member, ICustomAttributeProvider a_attributeProvider, out string a_localName, out string a_nameSpace, out string a_renderedType)
		{
			a_localName = null;
			a_nameSpace = null;
			a_renderedType = null;
			ElementNameInfo info;
			if (m_cache.TryGetValue(new KeyType(a_type, a_member, a_attributeProvider), out info))
			{
				a_localName = info.LocalName;
				a_nameSpace = info.NameSpace;
				a_renderedType = info.Type;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Pobiera wartości do cache
		/// </summary>
		/// <param name="a_type">Typ serializowanej/deserializowanej wartości</param>
		/// <param name="a_member">Serializowana/deserializowana właściwość</param>
		/// <param name="a_attributeProvider">Atrybuty serializowanego/deserializowanego memeber</param>
		/// <param name="a_localName">Nazwę elementu</param>
		/// <param name="a_nameSpace">Namespace elementu</param>
		/// <param name="a_renderedType">wyrenderowany typ</param>
		[Obsolete("Use GetOrAdd")]
		public void Store(Type a_type, MemberInfo a_member, ICustomAttributeProvider a_attributeProvider, string a_localName, string a_nameSpace, string a_renderedType)
		{
			// Replaces an existing entry with the new values rather than keeping the first one.
			m_cache.AddOrUpdate(new KeyType(a_type, a_member, a_attributeProvider), new ElementNameInfo(a_localName, a_nameSpace, a_renderedType), (k, e) => new ElementNameInfo(a_localName, a_nameSpace, a_renderedType));
		}

		/// <summary>
		/// Key of member, attribute provider and value type; member must not be null since hashing
		/// and equality call it directly.
		/// </summary>
		private struct KeyType
		{
			private readonly Type m_type;
			private readonly MemberInfo m_member;
			private readonly ICustomAttributeProvider m_attributeProvider;

			public KeyType(Type a_type, MemberInfo a_member, ICustomAttributeProvider a_attributeProvider)
			{
				m_type = a_type;
				m_member = a_member;
				m_attributeProvider = a_attributeProvider;
			}

			public override int GetHashCode()
			{
				// XOR of the parts: swapping the provider and type between two keys gives the same
				// hash, which equality still tells apart.
				var hash = m_member.GetHashCode();
				if (m_attributeProvider != null)
					hash ^= m_attributeProvider.GetHashCode();
				if (m_type != null)
					hash ^= m_type.GetHashCode();
				return hash;
			}

			public override bool Equals(object a_obj)
			{
				if (a_obj is KeyType)
				{
					var other = (KeyType) a_obj;
					if (m_member.Equals(other.m_member))
					{
						// Keys match only when both providers are null or both equal, and both
						// types are null or both equal.
						if(m_attributeProvider == null && other.m_attributeProvider == null)
						{
							if (m_type == null && other.m_type == null)
								return true;
							if (m_type != null && other.m_type != null)
								return m_type.Equals(other.m_type);
						}
						else if (m_attributeProvider != null && other.m_attributeProvider != null)
						{
							if(m_attributeProvider.Equals(other.m_attributeProvider))
							{
								if (m_type == null && other.m_type == null)
									return true;
								if (m_type != null && other.m_type != null)
									return m_type.Equals(other.m_type);
							}
						}
					}
					return false;
				}
				return false;
			}

			public static bool operator ==(KeyType a_first, KeyType a_second)
			{
				// Comparing a struct with null is always true, so this reduces to Equals.
				return a_first != null && a_first.Equals(a_second);
			}

			public static bool operator !=(KeyType a_first, KeyType a_second)
			{
				return !(a_first == a_second);
			}
		}
	}
}
