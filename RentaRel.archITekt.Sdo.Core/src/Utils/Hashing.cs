/*
 * Computes MD5 and SHA-1 digests of UTF-8 text, bytes or a stream, and returns them as lowercase
 * hex without separators.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public static class Hashing
	{
		public static string Md5(string text)
		{
			var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
			return hash.BytesToString();
		}

		private static string BytesToString(this byte[] bytes)
		{
			// BitConverter gives "AB-0F"; removing dashes and lowering yields "ab0f", which makes
			// 32 characters for MD5 and 40 for SHA-1.
			return BitConverter.ToString(bytes).Replace("-", "").ToLower();
		}

		public static string Sha1(string data) => Sha1(Encoding.UTF8.GetBytes(data));

		public static string Sha1(byte[] data)
		{
			using var sha1 = new SHA1Managed();
			return sha1.ComputeHash(data).BytesToString();
		}

		/// <summary>
		/// Reads the stream from its current position to the end and leaves it open.
		/// </summary>
		public static string Sha1(Stream data)
		{
			using var sha1 = new SHA1Managed();
			return sha1.ComputeHash(data).BytesToString();
		}
	}
}
