/*
 * Obsolete contract that reads values by key path, with an optional default, and writes or deletes
 * them, returning a bool.
 */
using System;

namespace RentaRel.Framework.Utility.Registry {
	[Obsolete("Zapis do rejestru będzie rozwiązany przez namespace System.Configuration i odpowiedni Provider. Do tego czasu można korzystać z tych klas. AB")]
	public interface IAccessToRegistry {
		string Read( string a_keyPath );
		string Read( string a_keyPath, string a_defaultValue );
		bool Write( string a_keyPath, string a_value );
		bool Del( string a_keyPath );
	}
}
