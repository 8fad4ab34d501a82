/*
 * Reads configuration as keys or key-value pairs and exposes a ContentHash; the derived interface
 * adds overloads that take a flag for including sensitive entries.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.Environment.Configuration {
	public interface IConfigKVProvider {
		IEnumerable<string> GetAllKeys();
        IEnumerable<KvInfo> GetAllKeysAndValues();
		KvInfo GetKV( string a_key );

		int ContentHash { get; }
	}

	public interface IConfigKvProviderWithSensitive : IConfigKVProvider
    {
	    IEnumerable<string> GetAllKeys( bool a_withSensitive );

		IEnumerable<KvInfo> GetAllKeysAndValues(bool a_withSensitive);
	}
}
