using System.Net;
using System.IO;

namespace RentaRel.Framework.Net
{
	public class FtpFile : FtpItem
	{
		internal FtpFile(IFtpConnectionData a_ftpConnectionData) : base(a_ftpConnectionData) { }

		/// <summary>
		/// Pobrać plik z serwera do lokalnego katalogu.
		/// </summary>
		public override void Download(string a_localPath)
		{
			// SaveFile disposes the response stream.
			FtpWebRequest req = GetFtpRequest(Path);
			req.Method = WebRequestMethods.Ftp.DownloadFile;

			using (FtpWebResponse resp = (FtpWebResponse)req.GetResponse())
				SaveFile(resp.GetResponseStream(), a_localPath);
		}

		/// <summary>
		/// Pobiera plik z serwera i zwraca go jako strumień.
		/// </summary>
		public Stream Download()
		{
			FtpWebRequest req = GetFtpRequest(Path);
			req.Method = WebRequestMethods.Ftp.DownloadFile;

			// The data is copied into memory before the response closes, so the returned stream
			// stays readable afterwards.
			using (FtpWebResponse resp = (FtpWebResponse)req.GetResponse())
			using (Stream respStrm = resp.GetResponseStream())
				return GetStream(respStrm);
		}
	}
}
