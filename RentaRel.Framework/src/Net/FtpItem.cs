using System;
using System.IO;
using System.Net;

namespace RentaRel.Framework.Net
{
	/// <summary>
	/// Elementy przechowywane na serwerze to katalogi i pliki
	/// </summary>
	public abstract class FtpItem : FtpObjectBase
	{
		private string m_path = null;
		private string m_name = null;

		#region Public properties

		public string Path
		{
			get { return m_path; }
			// Separators and spaces are trimmed at both ends; a null value throws.
			set { m_path = value.Trim('/', '\\', ' '); }
		}

		public string Name
		{
			get { return m_name; }
			set { m_name = value.Trim('/', '\\', ' '); }
		}

		#endregion Public properties

		#region Konstruktor

		internal FtpItem(IFtpConnectionData a_ftpConnectionData) : base(a_ftpConnectionData) { }

		#endregion Konstruktor
		
		#region Metody

		/// <summary>
		/// Pobrać plik, katalog wraz z jego zawartością  z serwera do lokalnego katalogu.
		/// </summary>
		/// <param name="a_localPath">Lokalny katalog, na którym ma zapisać się element po pobraniu.</param>
		public abstract void Download(string a_localPath);

		/// <summary>
		/// Zmiana nazwy elementu.
		/// </summary>
		/// <param name="a_newName">Nowa nazwa elementu.</param>
		public void Rename(string a_newName)
		{
			FtpWebRequest req	= GetFtpRequest(Path);
			// Sends the FTP rename command; RenameTo is resolved by the server relative to the
			// current item.
			req.Method			= "RENAME";
			req.RenameTo		= a_newName;
			using (req.GetResponse()) { }
		}

		/// <summary>
		/// Czy dany element istnieje na serwerze?
		/// </summary>
		public static bool Exists()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Takes ownership of the stream and disposes it; an existing file at the path is
		/// overwritten.
		/// </summary>
		protected static void SaveFile(Stream a_stream, string a_path)
		{
			using (Stream file = File.Open(a_path, FileMode.Create))
			using (a_stream)
			{
				byte[] buf = new byte[65536];
				int cnt = 0;
				do
				{
					cnt = a_stream.Read(buf, 0, buf.Length);
					file.Write(buf, 0, cnt);
				} while (cnt > 0);
			}
		}

		/// <summary>
		/// Zamienia dowolny strumień danych na strumień danych wymagany przez .NET (Pozycja w strumieniu w .NET jest 0).
		/// </summary>
		/// <param name="a_stream">Dowolny strumień danych.</param>
		/// <returns>Strumień danych wymagany przez .NET</returns>
		protected static Stream GetStream(Stream a_stream)
		{
			MemoryStream ms = new MemoryStream();
			byte[] buf = new byte[4096];
			int cnt = 0;
			do
			{
				cnt = a_stream.Read(buf, 0, buf.Length);
				ms.Write(buf, 0, cnt);
			} while (cnt > 0);
			// Rewinds the stream so callers read from the beginning.
			ms.Position = 0;
			return ms;
		}

		#endregion Metody
	}
}
