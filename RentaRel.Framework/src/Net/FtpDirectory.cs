using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace RentaRel.Framework.Net
{
	public class FtpDirectory : FtpItem
	{
		internal FtpDirectory(IFtpConnectionData a_ftpConnectionData) : base(a_ftpConnectionData) { }

		/// <summary>
		/// Zwraca listę elementów w danym katalogu.
		/// </summary>
		/// <returns>Słownik, gdzie kluczem jest nazwa elementu, a wartością obiekt tego elementu.</returns>
		public Dictionary<string, FtpItem> List()
		{
			Dictionary<string, FtpItem> list = new Dictionary<string, FtpItem>();
			Regex regex = new Regex(".*");
			foreach (FtpItem itm in GetList(regex))
			{
				// Dictionary.Add throws if the server lists the same name twice.
				list.Add(itm.Name, itm);
			}
			return list;
		}

		/// <summary>
		/// Zwraca listę elementów w danym katalogu.
		/// </summary>
		/// <param name="a_regex">Warunki, jakie muszą spełniać elementy.</param>
		/// <returns>Słownik, gdzie kluczem jest nazwa elementu, a wartością obiekt tego elementu.</returns>
		public Dictionary<string, FtpItem> List(Regex a_regex)
		{
			Dictionary<string, FtpItem> list = new Dictionary<string, FtpItem>();
			if (a_regex == null)
				a_regex = new Regex(".*");
			foreach (FtpItem itm in GetList(a_regex))
			{
				list.Add(itm.Name, itm);
			}
			return list;
		}

		/// <summary>
		/// Wysyłanie strumienia danych na serwer.
		/// </summary>
		/// <param name="a_stream">Strumień danych do wysłania.</param>
		/// <param name="a_name">Nazwa pod jaką mają zostać wysłane dane.</param>
		public void Upload(Stream a_stream, string a_name)
		{
			FtpWebRequest req = GetFtpRequest(Path + "/" + a_name);
			req.Method = WebRequestMethods.Ftp.UploadFile;
			using (Stream dst = req.GetRequestStream())
			{
				byte[] buff = new byte[4096];
				int cnt = 0;

				do
				{
					// A zero-length read ends the loop; the last pass writes zero bytes.
					cnt = a_stream.Read(buff, 0, buff.Length);
					dst.Write(buff, 0, cnt);
				} while (cnt > 0);
			}			
		}

		/// <summary>
		/// Pobrać folder wraz z zawartością.
		/// </summary>
		public override void Download(string a_localPath)
		{
			foreach (FtpItem itm in List().Values)
			{
				// Skips names such as "../x" that would resolve outside the target folder; the
				// length check excludes names that resolve to the folder itself.
				if (!IsInsideFolder(a_localPath, itm.Name))
					continue;
				if (itm is FtpDirectory)
					Directory.CreateDirectory(a_localPath + "/" + itm.Name);
				itm.Download(a_localPath + "/" + itm.Name);
			}
		}

		/// <summary>
		/// Czy element o podanej nazwie leży wewnątrz lokalnego katalogu?
		/// </summary>
		private static bool IsInsideFolder(string a_localPath, string a_name)
		{
			string baseFull = System.IO.Path.GetFullPath(a_localPath + "/");
			string itemFull = System.IO.Path.GetFullPath(a_localPath + "/" + a_name);
			return itemFull.Length > baseFull.Length
				&& itemFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Pobraniei listy elementów w danym katalogu z filtrem.
		/// </summary>
		/// <param name="a_regex">Warunki, jakie muszą spełniać elementy.</param>
		/// <returns>Tablica obiektów danych elementów.</returns>
		private List<FtpItem> GetList(Regex a_regex)
		{
			FtpWebRequest req = GetFtpRequest(Path);
			req.Method = WebRequestMethods.Ftp.ListDirectoryDetails;

			List<FtpItem> list;
			using (FtpWebResponse resp = (FtpWebResponse)req.GetResponse())
			using (Stream respStrm = resp.GetResponseStream())
			{
				list = ParseDirectoryData(respStrm, a_regex);
			}
			return list;
		}

		/// <summary>
		/// Pobranie listy elementów w danym katalogu.
		/// </summary>
		/// <returns>Tablica obiektów danych elementów.</returns>
		private List<FtpItem> ParseDirectoryData(Stream a_dirData, Regex a_regex)
		{
			StreamReader rdr = new StreamReader(a_dirData, Encoding.Default);
			List<FtpItem> items = new List<FtpItem>();
			string line = null;

			while ((line = rdr.ReadLine()) != null)
			{
				FtpItem itm = null;
				// Assumes a Unix-style listing: token 0 holds the permissions and tokens 8 and on
				// the name, with runs of spaces inside a name collapsed to one.
				string[] lineTokens = line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
				string permissions = lineTokens[0];
				StringBuilder sb = new StringBuilder();

				for (int idx = 8; idx < lineTokens.Length; idx++)
				{
					sb.Append(lineTokens[idx] + " ");
				}

				string name = sb.ToString().TrimEnd(' ');

				// The current and parent directory entries are skipped so the recursive download
				// does not loop.
				if (a_regex.IsMatch(name) && !Regex.IsMatch(name, @"^(\.|\.\.)$"))
				{
					if (Regex.IsMatch(permissions, @"^d.*"))
					{
						itm = new FtpDirectory(ConnectionData);
					}
					else if (Regex.IsMatch(permissions, "^-.*"))
					{
						itm = new FtpFile(ConnectionData);
					}
					// Entries that are neither directories nor regular files, such as links, are
					// left out.
					if (itm == null)
						continue;
					itm.Name = name;
				    itm.Path = Path + "/" + itm.Name;

				    items.Add(itm);
				}
			}
			
			return items;
		}
	}
}
