using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using RentaRel.Framework.Environment.Configuration;

namespace RentaRel.Framework.Environment.Configuration
{
	/// <summary>
	/// Static helpers that store protected configuration values as "ENC1:" plus Base64, and resolve
	/// the AES key from a stored value marked "DPAPI:", "ENV:" or carrying no prefix.
	/// </summary>
	public class SecurityOperation
	{
		private const string Prefix = "ENC1:";
		private const string DpapiPrefix = "DPAPI:";
		private const string EnvPrefix = "ENV:";
		/// <summary>
		/// Extra entropy passed to both Protect and Unprotect. Values protected with one array
		/// cannot be unprotected with another, so it must never change while stored keys exist.
		/// </summary>
		static readonly byte[] _ent = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B };
		/// <summary>
		/// Length of the IV stored in front of the ciphertext. It equals the AES block size, 16
		/// bytes.
		/// </summary>
		private const int AES_IV_LENGTH = 16;

		/// <summary>
		/// Generuje z podanego hasła klucz do szyfrowania
		/// </summary>
		/// <param name="password">hasło z którego zostanie wygenerowany klucz</param>
		/// <returns></returns>
		public static string CreateKey(string password)
		{
			// Returns 32 lowercase hex characters, so the UTF-8 bytes of the result are 32 bytes
			// long and Encrypt and Decrypt can use them directly as an AES key.
			using (var md5 = new MD5CryptoServiceProvider())
			{
				byte[] bPwd = Encoding.UTF8.GetBytes(password);
				var hash = md5.ComputeHash(bPwd);
				static string ByteArrayToString(byte[] ba)
				{
					return BitConverter.ToString(ba).Replace("-", "").ToLowerInvariant();
				}
				return ByteArrayToString(hash);
			}
		}

		/// <summary>
		/// Generuje zaszyfrowany klucz do szyfrowania wykorzystujący aktualną maszynę (DPAPI)
		/// </summary>
		/// <param name="key">Klucz do szyfrowania, wymagany przez metody Encrypt i Decrypt</param>
		/// <returns>Zaszyfrowany klucz (wprowadzony do bazy) z prefiksem DPAPI</returns>
		public static string GetDpapiData(string key)
		{
			// LocalMachine scope lets any account on this machine unprotect the value, but no
			// other machine can. A stored "DPAPI:" value therefore has to be regenerated on each
			// machine.
			var protectedKeyData = ProtectedData.Protect(Encoding.UTF8.GetBytes(key), _ent, DataProtectionScope.LocalMachine);
			var encodedString = Convert.ToBase64String(protectedKeyData);
			return DpapiPrefix + encodedString;
		}

		/// <summary>
		/// Stores only the variable name. The key is read from the environment each time
		/// GetKeyFromData runs.
		/// </summary>
		public static string GetEnvVariableData(string envVariableName)
		{
			return EnvPrefix + envVariableName;
		}

		/// <summary>
		/// Pobiera oryginalną wartość klucza do szyfrowania na podstawie wartości wprowadzonej do bazy (wykorzystywana przy służbie)
		/// </summary>
		/// <param name="protectedKey">Zaszywrowany klucz odczytany z bazy (wykorzystuje prefiksy ENV i DPAPI). Jeżeli nie ma żadnego prefiksu, zwraca wartości oryginalne</param>
		/// <returns>Odszyfrowany klucz do szyfrowania</returns>
		public static string GetKeyFromData(string protectedKey)
		{
			if (null == protectedKey)
				return null;

			// The prefix match ignores case, so "dpapi:" is also accepted. Without a prefix the
			// value is returned unchanged and is used as the key itself.
			if (protectedKey.StartsWith(DpapiPrefix, StringComparison.OrdinalIgnoreCase))
			{
				protectedKey = protectedKey.Remove(0, DpapiPrefix.Length);
				var protectedKeyData = Convert.FromBase64String(protectedKey);
				var key = ProtectedData.Unprotect(protectedKeyData, _ent, DataProtectionScope.LocalMachine);
				return Encoding.UTF8.GetString(key);
			}

			if (protectedKey.StartsWith(EnvPrefix, StringComparison.OrdinalIgnoreCase))
			{
				protectedKey = protectedKey.Remove(0, EnvPrefix.Length);
				// Returns null when the variable is not set. Encrypt then skips encryption, and
				// Decrypt throws on "ENC1:" values.
				return System.Environment.GetEnvironmentVariable(protectedKey);
			}

			return protectedKey;
		}

		/// <summary>
		/// Szyfruje podany tekst za pomocą klucza i metody AES
		/// </summary>
		/// <param name="plainText">Tekst do zaszyfrowania</param>
		/// <param name="key">128-bitowy klucz do szyfrowania</param>
		/// <returns></returns>
		public static string Encrypt(string plainText, string key)
		{
			if (plainText == null)
				return null;

			// jeżeli klucz do szyfrowania jest null, pomijam szyfrowanie
			if (string.IsNullOrEmpty(key))
				return plainText;

			byte[] bytesFinal;
			using var aes = Aes.Create();
			// The UTF-8 byte length of the key must be 16, 24 or 32, otherwise the assignment
			// throws. A CreateKey result gives 32.
			aes.Key = Encoding.UTF8.GetBytes(key);
			using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
			using (var ms = new MemoryStream())
			{
				// The random IV goes first so that Decrypt can recover it. The layout is IV (16
				// bytes) + ciphertext.
				ms.Write(aes.IV, 0, AES_IV_LENGTH);
				using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
				{
					using (var sw = new StreamWriter(cs))
						sw.Write(plainText);

					// Runs after the StreamWriter is disposed, which also closes the CryptoStream
					// and writes the final padded block. Calling ToArray earlier would lose that
					// block.
					bytesFinal = ms.ToArray();
				}
			}
			// A result starting with "ENC1:" is what Decrypt and IsTextEncrypted look for.
			// Example: 5 bytes of text become 16 IV bytes + 16 cipher bytes, which is 44 Base64
			// characters after the prefix.
			return Prefix + Convert.ToBase64String(bytesFinal);
		}

		/// <summary>
		/// Deszyfruje podany tekst za pomocą klucza i metody AES
		/// </summary>
		/// <param name="cipherText">Zaszyfrowany tekst</param>
		/// <param name="key">128-bitowy klucz do szyfrowania</param>
		/// <returns>Tekst niezaszyfrowany</returns>
		public static string Decrypt(string cipherText, string key)
		{
			// sprawdzam czy wartość wprowadzona do bazy jest zaszyfrowana
			if(cipherText == null || !cipherText.StartsWith(SecurityOperation.Prefix, StringComparison.OrdinalIgnoreCase))
				return cipherText;

			// sprawdzam czy klucz istnieje, ponieważ wiadomo, że potrzebujemy klucza do deszyfrowania
			// w przypadku braku klucza wyrzucam wyjątek
			if (string.IsNullOrEmpty(key))
				throw new ArgumentException("Try to read encypted value without provided security key to unprotect it");

			// skoro wartość jest zaszyfrowana, to czynności potrzebne do jej odczytania

			// usuwam prefix, aby moc dalej przeprowadzić w pełni oprację Base64 na właściwej zawartości
			cipherText = cipherText.Remove(0, SecurityOperation.Prefix.Length);
			// Throws FormatException if the text after the prefix is not valid Base64.
			var allBytes = Convert.FromBase64String(cipherText);
			if (allBytes.Length < SecurityOperation.AES_IV_LENGTH)
				throw new ArgumentException("Invalid encrypted value (too short)");

			var ivBytes = new byte[SecurityOperation.AES_IV_LENGTH];
			var valueBytes = new byte[allBytes.Length - SecurityOperation.AES_IV_LENGTH];
			Array.Copy(allBytes, 0, ivBytes, 0, SecurityOperation.AES_IV_LENGTH);
			Array.Copy(allBytes, SecurityOperation.AES_IV_LENGTH, valueBytes, 0, valueBytes.Length);
			using var aes = Aes.Create();
			aes.Key = Encoding.UTF8.GetBytes(key);
			aes.IV = ivBytes;
			using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
			using (var ms = new MemoryStream(valueBytes))
			using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
			using (var sr = new StreamReader(cs))
				return sr.ReadToEnd();
		}

		/// <summary>
		/// Checks only the prefix, ignoring case. It does not check that the rest of the text
		/// decrypts.
		/// </summary>
		public static bool IsTextEncrypted(string text)
		{
			if (text == null || !text.StartsWith(SecurityOperation.Prefix, StringComparison.OrdinalIgnoreCase))
				return false;
			else
				return true;
		}
	}
}
