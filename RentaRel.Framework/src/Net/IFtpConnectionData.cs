/*
 * Read-only FTP connection details: server URI, login and password.
 */
using Unity;
using Unity.Lifetime;
using RentaRel.Framework.Composition;

namespace RentaRel.Framework.Net {
	public interface IFtpConnectionData {
		string ServerUri { get; }
		string Login { get; }
		string Password { get; }
	}
}
