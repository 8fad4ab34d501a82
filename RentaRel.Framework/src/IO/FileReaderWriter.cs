/*
 * Static helpers that read or write a whole file in one call, as bytes or as text with an optional
 * encoding; each opens the file, transfers everything and closes it before returning.
 */
using System.IO;
using System.Text;

namespace RentaRel.Framework.IO
{
	public static class FileReaderWriter
	{
		public static byte [] ReadBinary(string a_filePath)
		{
			FileStream fs = File.OpenRead(a_filePath);
			byte [] retVal = new byte [fs.Length];
			fs.Read(retVal, 0, (int)fs.Length);
			fs.Close();
			return retVal;
		}

		public static string ReadText(string a_filePath)
		{
			StreamReader sr = File.OpenText(a_filePath);
			string retVal = sr.ReadToEnd();
			sr.Close();
			return retVal;
		}

		public static string ReadText(string a_filePath, Encoding a_encoding)
		{
			StreamReader sr = new StreamReader(a_filePath, a_encoding);
			string retVal = sr.ReadToEnd();
			sr.Close();
			return retVal;
		}

		public static void WriteText(string a_filePath, string a_text)
		{
			// File.CreateText overwrites an existing file and writes UTF-8.
			StreamWriter sw = File.CreateText(a_filePath);
			sw.Write(a_text);
			sw.Flush();
			sw.Close();
		}

		public static void WriteBinary(string a_filePath, byte[] a_data)
		{
			FileStream fs = File.Create(a_filePath);
			fs.Write(a_data, 0, a_data.Length);
			fs.Flush();
			fs.Close();		
		}

		public static void WriteTextToFile(string a_filePath, string a_text, Encoding a_encoding)
		{
			WriteTextToFile(a_filePath, a_text, a_encoding, false);
		}

		public static void AppendText(string a_filePath, string a_text)
		{
			// Appends when the file exists, otherwise creates it.
			StreamWriter sw = File.Exists(a_filePath) ? 
				File.AppendText(a_filePath) : File.CreateText(a_filePath);
			sw.Write(a_text);
			sw.Flush();
			sw.Close();
		}

		public static void AppendText(string a_filePath, string a_text, Encoding a_encoding)
		{
			WriteTextToFile(a_filePath, a_text, a_encoding, true);
		}

		private static void WriteTextToFile(string a_filePath, string a_text, Encoding a_encoding,
			bool a_append)
		{
			// A missing file is created first; with a_append false the StreamWriter then
			// overwrites any existing content.
			if (!File.Exists(a_filePath))
				File.Create(a_filePath).Close();
			StreamWriter sw = new StreamWriter(a_filePath, a_append, a_encoding);
			sw.Write(a_text);
			sw.Flush();
			sw.Close();
		}
	}
}
