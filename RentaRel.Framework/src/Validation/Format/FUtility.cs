using System;
using System.Collections.Generic;
using System.Text;

namespace RentaRel.Framework.Validation.Format
{
	/// <summary>
	/// Dodatkowe fukncje ułatwiające formatowanie
	/// </summary>
	public static class FUtility
	{
		private static Encoding Sm_encWin1250;
		private static Encoding Sm_encISO8859_2;
		#region [ Kodowania ]

		public static Encoding Win1250
		{
			get
			{
				// Lazy loading without locking; concurrent first calls may fetch the encoding more
				// than once, and each fetch gives an equivalent object.
				if (Sm_encWin1250 == null)
				{
					Sm_encWin1250 = Encoding.GetEncoding("windows-1250");
				}
				return Sm_encWin1250;
			}
		}

		public static Encoding ISO8859_2
		{
			get
			{
				if (Sm_encISO8859_2 == null)
				{
					Sm_encISO8859_2 = Encoding.GetEncoding("ISO8859-2");
				}
				return Sm_encISO8859_2;
			}
		}

		#endregion

		#region [ FormatNrb ]

		/// <summary>
		/// Formatuje łańcuch znaków tworząc z nich grupę 2 znaków i 6 grup po 4 znaki. 
		/// Powoduje to wsytem osiągnieciem postaci numeru konta
		/// </summary>
		/// <param name="a_nrb"></param>
		/// <returns></returns>
		public static string FormatNrb(string a_nrb)
		{
			if (CheckBank.CheckNrb(a_nrb))
			{
				// A 26-digit number is split into 2+4*6 groups, as in "12 3456 7890 ...".
				return string.Format("{0} {1} {2} {3} {4} {5} {6}", a_nrb.Substring(0, 2), a_nrb.Substring(2, 4), a_nrb.Substring(6, 4), a_nrb.Substring(10, 4), a_nrb.Substring(14, 4), a_nrb.Substring(18, 4), a_nrb.Substring(22, 4));
			}
			throw new FormatException("Numer NRB jest nieprawidłowy.");
		}

		#endregion

		#region [ FormatFileSize ]

		/// <summary>
		/// Metoda tworząca ciąg znaków przedstawiający rozmiar pliku w formacie binarnym (1 KB = 1024 B, 1 MB = 1024 KB)
		/// </summary>
		/// <param name="a_fileSize"></param>
		/// <returns></returns>
		public static string FormatFileSize(long a_fileSize)
		{
			double result = a_fileSize;
			// The thresholds are powers of 1024 (2^40, 2^30, 2^20, 2^10); for example 1536 gives
			// "1.50 KB" and the decimal separator follows the current culture.
			if (result >= 1099511627776d || result <= -1099511627776d)
			{
				return string.Format("{0:########0.00} TB", (double)result / 1099511627776d);
			}
			if (result >= 1073741824d || result <= -1073741824d)
			{
				return string.Format("{0:########0.00} GB", (double)result / 1073741824d);
			}
			if (result >= 1048576d || result <= -1048576d)
			{
				return string.Format("{0:####0.00} MB", (double)result / 1048576d);
			}
			if (a_fileSize >= 1024d || result <= -1024d)
			{
				return string.Format("{0:####0.00} KB", (double)result / 1024d);
			}
			return string.Format("{0} B", result);
		}

		#endregion

		/// <summary>
		/// Przepisanie listy logów, aby możliwe było prawidłowe wyświetlenie ich w oknie synchornizacji
		/// </summary>
		/// <param name="a_logs">Lista logów</param>
		/// <param name="a_uponSign">Znak, który nadpisze tabulator</param>
		public static IEnumerable<string> ReformLogs(IEnumerable<string> a_logs, string a_uponSign)
		{
			List<string> result = new List<string>();

			#region obliczenie szerokości tabulatora

			int tabLength = 0;
			foreach (string item in a_logs)
			{
				int tabPosition = item.LastIndexOf("\t", StringComparison.Ordinal);
				if (tabPosition > tabLength)
				{
					tabLength = tabPosition;
				}
			}

			#endregion

			foreach (string item in a_logs)
			{
				int tabLoc = item.LastIndexOf("\t", StringComparison.Ordinal);
				// A tab at position 0 or no tab at all leaves the line unchanged.
				if (tabLoc > 0)
				{
					StringBuilder tabSignStr = new StringBuilder();
					tabSignStr.Append(a_uponSign);
					// The padding is one sign plus the gap to the widest tab position, so the
					// texts after the last tab line up in one column.
					for (int x = 0; x < tabLength - tabLoc; x++)
					{
						tabSignStr.Append(a_uponSign);
					}

					string realLogLineStr = item.Substring(tabLoc);

					tabSignStr.Append(realLogLineStr);

					// Replace changes every occurrence of the text after the tab, not only the
					// last one.
					result.Add(item.Replace(realLogLineStr, tabSignStr.ToString()));
				}
				else
				{
					result.Add(item);
				}
			}

			return result;
		}
	}
}
