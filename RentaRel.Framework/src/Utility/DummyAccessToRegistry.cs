/*
 * Holds key paths and values in an in-memory Hashtable and exposes it through Data, with the same
 * read, write and delete methods as the registry class.
 */
using System;
using System.Collections;

namespace RentaRel.Framework.Utility
{
	namespace Registry
	{
        [Obsolete("Zapis do rejestru będzie rozwiązany przez namespace System.Configuration i odpowiedni Provider. Do tego czasu można korzystać z tych klas. JN")]
		public class DummyAccessToRegistry : IAccessToRegistry
		{
			private readonly IDictionary m_data = new Hashtable();
			/// <summary>
			/// When true, Read throws for a key that was never written.
			/// </summary>
			private bool m_errorOnMissingKeys;

			public DummyAccessToRegistry()
			{
			}

			public DummyAccessToRegistry(bool a_errorOnMissingKeys)
			{
				m_errorOnMissingKeys = a_errorOnMissingKeys;
			}

			public IDictionary Data => m_data;

            #region IAccessToRegistry Members

            public string Read(string a_keyPath)
			{
				// A key written with a null value counts as present, so it returns null without
				// throwing.
				if (m_errorOnMissingKeys && !m_data.Contains(a_keyPath))
					throw new Exception("Brak klucza w konfiguracji: " + a_keyPath);

				return m_data[a_keyPath] as string;
			}

			public string Read(string a_keyPath, string a_defaultValue)
			{
				var s = Read(a_keyPath);
				if (s == null)
					s = a_defaultValue;

				return s;
			}

			public bool Write(string a_keyPath, string a_value)
			{
				// Overwrites any earlier value and cannot fail.
				m_data[a_keyPath] = a_value;

				return true;
			}

			public bool Del(string a_keyPath)
			{
				var contains = m_data.Contains(a_keyPath);
				m_data.Remove(a_keyPath);
				// Reports whether the key existed; removing an absent key changes nothing.
				return contains;
			}

			#endregion
		}
	}
}
