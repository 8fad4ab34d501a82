using System;
namespace RentaRel.Framework.Net
{
	public class FtpClient : FtpObjectBase
	{
		public FtpClient(IFtpConnectionData a_ftpConnectionData) : base(a_ftpConnectionData) { }

		/// <summary>
		/// Zwraca główny katalog.
		/// </summary>
		public FtpDirectory GetRootDirectory()
		{
			return new FtpDirectory(ConnectionData);
		}

		/// <summary>
		/// Zwraca podany katalog.
		/// </summary>
		/// <param name="a_path">Ścieżka do szukanego katalogu, względem głównego katalogu.</param>
		public FtpDirectory GetDirectory(string a_path)
		{
			// The last segment of the path becomes the name, e.g. "a/b/c" gives "c"; a trailing
			// separator gives an empty name.
			FtpDirectory dir = new FtpDirectory(ConnectionData);
			dir.Path = a_path;
			string[] dirs = a_path.Split('\\','/');
			dir.Name = dirs[dirs.Length - 1];
			return dir;
		}

		/// <summary>
		/// Zwraca podany plik
		/// </summary>
		public static FtpFile GetFile(string a_path)
		{
			return null;
		}
	}
}
