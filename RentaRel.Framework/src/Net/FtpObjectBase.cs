/*
 * Builds FtpWebRequest objects for items on one FTP server. The constructor copies the server
 * address, login and password from the connection data, and GetFtpRequest joins them with a
 * relative path and the UseBinary, KeepAlive and UsePassive flags, so those flags only affect
 * requests created after they are set.
 */
using System.Net;

namespace RentaRel.Framework.Net
{
	/// <summary>
	/// Elementy klasy, które można obsługiwać.
	/// </summary>
	public class FtpObjectBase
	{
		#region Fields

		private string m_serverUri;
		private string m_password;
		private string m_login;
		private FtpWebRequest m_ftpRequest;

		#endregion Fields

		#region Public Properties

		protected IFtpConnectionData ConnectionData { get; private set; }

		/// <summary>
		/// Pobieranie plików binarnie, prędkość wzrasta.
		/// </summary>
		public bool UseBinary { get; set; }

		public bool KeepAlive { get; set; }

		public bool UsePassive { get; set; }

		#endregion Public Properties

		#region Konstruktor

		protected FtpObjectBase(IFtpConnectionData a_ftpConnectionData)
		{
			ConnectionData = a_ftpConnectionData;
			m_serverUri = a_ftpConnectionData.ServerUri;
			m_password = a_ftpConnectionData.Password;
			m_login = a_ftpConnectionData.Login;
		}

		#endregion Konstruktor

		#region Metody protected

		protected FtpWebRequest GetFtpRequest(string a_path)
		{
			// ServerUri and a_path are joined with a single slash, so a_path is relative to the
			// server root; each call replaces the stored request.
			m_ftpRequest = (FtpWebRequest)WebRequest.Create(m_serverUri + "/" + a_path);
			m_ftpRequest.Credentials = new NetworkCredential(m_login, m_password);

			m_ftpRequest.UseBinary = UseBinary;
			m_ftpRequest.KeepAlive = KeepAlive;
			m_ftpRequest.UsePassive = UsePassive;

			return m_ftpRequest;
		}

		#endregion Metody protected
	}
}
