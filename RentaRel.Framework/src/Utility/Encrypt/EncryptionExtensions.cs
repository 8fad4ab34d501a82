using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace RentaRel.Framework.Utility.Encrypt
{
    public static class EncryptionExtensions
    {
		/// <summary>
		/// Tworzy za pomocą agorytmu MD5 z podanego tek
		/// </summary>
		/// <param name="a_strData">Tekst z którego ma zostać wyliczony hash</param>
		/// <returns></returns>
        public static string CreateMD5(this string a_strData)
        {
			// Gives the same 32 lowercase hex characters as SecurityOperation.CreateKey for the
			// same text. Null input throws from GetBytes.
			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				var bytes = UTF8Encoding.UTF8.GetBytes(a_strData);
				bytes = md5.ComputeHash(bytes);
				StringBuilder hashString = new StringBuilder();
				foreach (var x in bytes)
				{
					hashString.Append(x.ToString("x2", CultureInfo.InvariantCulture).ToLower(CultureInfo.InvariantCulture));
				}
				return hashString.ToString();
			}
		}
    }
}
