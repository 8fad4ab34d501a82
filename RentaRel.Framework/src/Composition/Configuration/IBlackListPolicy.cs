/*
 * Filters a given set of file names and gives help text for blacklisting a file.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace RentaRel.Framework.Composition.Configuration {
	public interface IBlackListPolicy {
		void Filter( HashSet<string> a_files );

		string GetAddToBlacklistHelpText( string a_file );
	}
}
