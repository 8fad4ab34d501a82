/*
 * Implements a one-byte-per-character Encoding for the Mazovia code page by taking the code page
 * 437 tables and overriding the entries for the Polish letters. Two static tables, built once in
 * the static constructor, do all the work: a 65536-entry table from UTF-16 code unit to byte and a
 * 256-entry table from byte to char. Because every char maps to exactly one byte and back, all
 * count methods just return input lengths. The encoder and decoder hold no fields and forward to
 * the shared instance, so every caller uses the same objects.
 */
using System;
using System.Text;

namespace RentaRel.Framework.IO
{
	/// <summary>
	/// Mazovia encoding
	/// </summary>
	public class MazoviaEncoding : Encoding
	{
		/// <summary>
		/// Byte-to-char table for decoding; the static constructor replaces this array with one
		/// produced by code page 437 and then patched.
		/// </summary>
		private static char[] Sm_arrChars = new char[256];
		/// <summary>
		/// Char-to-byte table for encoding, indexed directly by the char's code unit, so it must
		/// hold 65536 entries.
		/// </summary>
		private static byte[] Sm_arrBytes;
		/// <summary>
		/// Static field initializers run before the static constructor body, so this is ready when
		/// the tables are built; if the platform cannot supply code page 437, the whole type fails
		/// to initialize.
		/// </summary>
		private static Encoding CP437 = Encoding.GetEncoding(437);
		
		#region Serialization
		/// <summary>
		/// Single shared instance that the encoder and decoder forward to.
		/// </summary>
		private static readonly MazoviaEncoding
		Sm_instance = new MazoviaEncoding();

		private static readonly MazoviaEncoder
		Sm_encoder = new MazoviaEncoder();

		private static readonly MazoviaDecoder
		Sm_decoder = new MazoviaDecoder();
		#endregion

		#region Properties
        /// <summary>
        /// Gets the encoding name that can be passed to the System.Text.Encoding.GetEncoding(System.String) method.
        /// </summary>
        public override string BodyName { get { return "Mazovia"; } }

        /// <summary>
        /// Gets the code page identifier of the current System.Text.Encoding.
        /// </summary>
        public override int CodePage { get { return 99437; } }

        /// <summary>
        /// Gets the human-readable description of the current System.Text.Encoding.
        /// </summary>
        public override string EncodingName { get { return BodyName; } }

        /// <summary>
        /// Gets the name registered with the Internet Assigned Numbers Authority (IANA) for the current System.Text.Encoding.
        /// </summary>
        public override string HeaderName { get { return BodyName; } }

        /// <summary>
        /// Gets a value indicating whether the current encoding can be used by browser clients for displaying content.
        /// </summary>
        public override bool IsBrowserDisplay { get { return false; } }

        /// <summary>
        /// Gets a value indicating whether the current encoding can be used by browser clients for saving content.
        /// </summary>
        public override bool IsBrowserSave { get { return false; } }

        /// <summary>
        /// Gets a value indicating whether the current encoding can be used by mail and news clients for displaying content.
        /// </summary>
        public override bool IsMailNewsDisplay { get { return false; } }

        /// <summary>
        /// Gets a value indicating whether the current encoding can be used by mail and news clients for saving content.
        /// </summary>
        public override bool IsMailNewsSave { get { return false; } }

        /// <summary>
        /// Gets the name registered as the preferred encoding for the current System.Text.Encoding.
        /// </summary>
        public override string WebName { get { return BodyName; } }

        /// <summary>
        /// Gets the Windows operating system code page that most closely corresponds to the current encoding.
        /// </summary>
        public override int WindowsCodePage { get { return 437; } }
		#endregion
		
		#region Methods
		/// <summary>
		/// Each char becomes exactly one byte, so counting needs no table lookup.
		/// </summary>
		public override int GetByteCount(char[] a_chars)
		{	return a_chars.Length;
		}

		public override int GetMaxByteCount(int a_charCount)
		{	return a_charCount;
		}

		/// <summary>
		/// Range arguments are not checked here; the count is returned as given.
		/// </summary>
		public override int GetByteCount(char[] a_chars, int a_index, int a_count)
		{	return a_count;
		}

		public override int GetByteCount(string a_str)
		{
			if (a_str == null)
				throw new ArgumentNullException("a_str");

			return a_str.Length;
		}
		
		/// <summary>
		/// Every char is a valid index into the 65536-entry table, so the lookup never goes out of
		/// range; chars that code page 437 cannot represent get whatever replacement byte it
		/// produced when the table was built.
		/// </summary>
		public override byte[] GetBytes(char[] a_chars)
		{
			byte[] arrBytes = new byte[a_chars.Length];
			for (int i = 0; i < a_chars.Length; i++)
				arrBytes[i] = Sm_arrBytes[a_chars[i]];
			return arrBytes;
		}

		/// <summary>
		/// The caller must size a_bytes to hold a_byteIndex + a_charCount bytes; the return value
		/// is the number of bytes written, equal to a_charCount.
		/// </summary>
		public override int GetBytes(
			char[] a_chars, int a_charIndex, int a_charCount,
			byte[] a_bytes, int a_byteIndex)
		{
			for (int i = 0; i < a_charCount; i++)
				a_bytes[a_byteIndex + i] = Sm_arrBytes[a_chars[a_charIndex + i]];
			return a_charCount;
		}

		public override byte[] GetBytes(char[] a_chars, int a_index, int a_count)
		{
			byte[] arrBytes = new byte[a_count];
			for (int i = 0; i < a_count; i++)
				arrBytes[i] = Sm_arrBytes[a_chars[a_index + i]];
			return arrBytes;
		}

		public override byte[] GetBytes(string a_str)
		{
			if (a_str == null)
				throw new ArgumentNullException("a_str");

			// Copies the string to a char array and reuses the array overload.
			return GetBytes(a_str.ToCharArray());
		}

		public override int GetBytes(
			string a_str, int a_charIndex, int a_charCount,
			byte[] a_bytes, int a_byteIndex)
		{
			if (a_str == null)
				throw new ArgumentNullException("a_str");

			// The whole string is copied, then only the requested range is encoded.
			return GetBytes(a_str.ToCharArray(), a_charIndex, a_charCount, a_bytes, a_byteIndex);
		}

		public override int GetCharCount(byte[] a_bytes)
		{	return a_bytes.Length;
		}

		public override int GetCharCount(byte[] a_bytes, int a_index, int a_count)
		{	return a_count;
		}

		public override int GetMaxCharCount(int a_byteCount)
		{	return a_byteCount;
		}

		/// <summary>
		/// A byte ranges from 0 to 255, so it always indexes the 256-entry table.
		/// </summary>
		public override char[] GetChars(byte[] a_bytes)
		{
			char[] arrChars = new char[a_bytes.Length];
			for (int i = 0; i < arrChars.Length; i++)
				arrChars[i] = Sm_arrChars[a_bytes[i]];
			return arrChars;
		}

		/// <summary>
		/// The target array must have room for a_byteCount chars starting at a_charIndex.
		/// </summary>
		public override int GetChars(
			byte[] a_bytes, int a_byteIndex, int a_byteCount,
			char[] a_chars, int a_charIndex)
		{
			for (int i = 0; i < a_byteCount; i++)
				a_chars[a_charIndex + i] = Sm_arrChars[a_bytes[a_byteIndex + i]];
			return a_byteCount;
		}

		public override char[] GetChars(byte[] a_bytes, int a_index, int a_count)
		{
			char[] arrChars = new char[a_count];
			for (int i = 0; i < arrChars.Length; i++)
				arrChars[i] = Sm_arrChars[a_bytes[a_index + i]];
			return arrChars;
		}

		public override string GetString(byte[] a_bytes)
		{	return new String(GetChars(a_bytes));
		}


		public override string GetString(byte[] a_bytes, int a_index, int a_count)
		{	return new String(GetChars(a_bytes, a_index, a_count));
		}

		/// <summary>
		/// Builds both tables once per process, before the type is first used.
		/// </summary>
		static MazoviaEncoding () {
			char[] arrAllCharacters = new char[65536];
			// Surrogates have no code page byte and are encoded as '?'. Passed as they are, the pair
			// 0xDBFF 0xDC00 would collapse to one byte and shift every later index (and Mono's
			// fallback rejects the lone ones).
			for (int i = 0; i < 65536; ++i)
				arrAllCharacters[i] = char.IsSurrogate((char)i) ? '?' : (char)i;
			
			// With no surrogate left, code page 437 emits exactly one byte per char, so the result
			// has 65536 entries and entry i belongs to code unit i.
			Sm_arrBytes = CP437.GetBytes (arrAllCharacters);
			// The overrides below change only the listed chars. The chars that code page 437
			// originally placed at these byte values still encode to the same bytes, while
			// decoding those bytes now gives the Polish letters.
			Sm_arrBytes[0x0105] = 0x86; // ą
			Sm_arrBytes[0x0104] = 0x8f; // Ą
			Sm_arrBytes[0x0118] = 0x90; // Ę
			Sm_arrBytes[0x0119] = 0x91; // ę
			Sm_arrBytes[0x0142] = 0x92; // ł

			Sm_arrBytes[0x0107] = 0x8d; // ć
			Sm_arrBytes[0x0106] = 0x95; // Ć

			Sm_arrBytes[0x0141] = 0x9c; // Ł

			Sm_arrBytes[0x015a] = 0x98; // Ś
			Sm_arrBytes[0x015b] = 0x9e; // ś

			Sm_arrBytes[0x00f3] = 0xa2; // ó
			Sm_arrBytes[0x00d3] = 0xa3; // Ó

			Sm_arrBytes[0x0144] = 0xa4; // ń
			Sm_arrBytes[0x0143] = 0xa5; // Ń

			Sm_arrBytes[0x0179] = 0xa0; // Ź
			Sm_arrBytes[0x017a] = 0xa6; // ź

			Sm_arrBytes[0x017b] = 0xa1; // Ż
			Sm_arrBytes[0x017c] = 0xa7; // ż

			// Every byte value from 0 to 255, decoded through code page 437 to give the base
			// byte-to-char table.
			byte[] arrAllBytes = new byte[256];
			for (int i = 0; i < arrAllBytes.Length; i++)
				arrAllBytes[i] = (byte)i;
			
			// Each override here must mirror one in the char-to-byte table above, as 0x86 does in
			// both, or a Polish letter would not survive an encode/decode round trip.
			Sm_arrChars = CP437.GetChars (arrAllBytes);
			Sm_arrChars[0x86] = '\x0105'; // ą
			Sm_arrChars[0x8f] = '\x0104'; // Ą
			Sm_arrChars[0x90] = '\x0118'; // Ę
			Sm_arrChars[0x91] = '\x0119'; // ę
			Sm_arrChars[0x92] = '\x0142'; // ł

			Sm_arrChars[0x8d] = '\x0107'; // ć
			Sm_arrChars[0x95] = '\x0106'; // Ć

			Sm_arrChars[0x9c] = '\x0141'; // Ł

			Sm_arrChars[0x98] = '\x015a'; // Ś
			Sm_arrChars[0x9e] = '\x015b'; // ś

			Sm_arrChars[0xa2] = '\x00f3'; // ó
			Sm_arrChars[0xa3] = '\x00d3'; // Ó

			Sm_arrChars[0xa4] = '\x0144'; // ń
			Sm_arrChars[0xa5] = '\x0143'; // Ń

			Sm_arrChars[0xa0] = '\x0179'; // Ź
			Sm_arrChars[0xa6] = '\x017a'; // ź

			Sm_arrChars[0xa1] = '\x017b'; // Ż
			Sm_arrChars[0xa7] = '\x017c'; // ż
		}
		#endregion

		#region Serialize
		/// <summary>
		/// The same decoder object is returned on every call; it keeps no state between calls.
		/// </summary>
		public override Decoder GetDecoder()
		{	return Sm_decoder;
		}

		public override Encoder GetEncoder()
		{	return Sm_encoder;
		}
		
		public static MazoviaEncoding Instance
		{	get { return Sm_instance;
			}

		}
		public static MazoviaEncoder Encoder
		{	get { return Sm_encoder;
			}
		}

		public static MazoviaDecoder Decoder
		{	get { return Sm_decoder;
			}
		}
		#endregion
	}

	/// <summary>
	/// Mazovia encoder
	/// </summary>
	public class MazoviaEncoder : Encoder
	{
		#region Methods
		/// <summary>
		/// a_flush is ignored: each char is encoded on its own, so nothing is ever held back
		/// between calls.
		/// </summary>
		public override int GetByteCount(
			char[] a_chars, int a_index, int a_count, bool a_flush)
		{	return a_count;
		}

		public override int GetBytes(
			char[] a_chars, int a_charIndex, int a_charCount,
			byte[] a_bytes, int a_byteIndex, bool a_flush)
		{	return MazoviaEncoding.Instance.GetBytes(a_chars, a_charIndex, a_charCount, a_bytes, a_byteIndex);
		}
		#endregion
	}

	/// <summary>
	/// Mazovia decoder
	/// </summary>
	public class MazoviaDecoder : Decoder
	{
		#region Methods
		/// <summary>
		/// One char per byte.
		/// </summary>
		public override int GetCharCount(byte[] a_bytes, int a_index, int a_count)
		{	return a_count;
		}

		/// <summary>
		/// A single-byte code page has no partial sequences, so decoding forwards straight to the
		/// shared instance.
		/// </summary>
		public override int GetChars(
			byte[] a_bytes, int a_byteIndex, int a_byteCount,
			char[] a_chars, int a_charIndex)
		{	return MazoviaEncoding.Instance.GetChars(a_bytes, a_byteIndex, a_byteCount, a_chars, a_charIndex);
		}
		#endregion
	}
}
