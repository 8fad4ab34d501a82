/*
 * Stores uploaded file content in the TEMP_FILE table and reads it back, keyed by a file id Guid
 * and the SHA-1 hex of the content. The constructor sets the id first and then assigns the stream
 * to the private InputStream setter. The setter reads the whole stream, hashes it, and inserts a
 * row only when no row with that id and hash already exists. The getter and GetFile query the same
 * row and return its bytes. Both directions run their SQL through the data context named
 * "TEMP_FILE_DATA_CONTEXT".
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.ADO;

namespace RentaRel.BusinessPlatform.Forms.Web.Cache
{
    public class CacheFile
    {
        /// <summary>
        /// Value for the T_CONTROL_INSTANCE_ID column; GetFile replaces it only while a read is in
        /// progress.
        /// </summary>
        private Guid m_fileId;

        /// <summary>
        /// Lowercase hex SHA-1 of the content, stored as T_NAME; it is set only by the InputStream
        /// setter.
        /// </summary>
        private string _hash;

        #region SQL queries
        private static readonly string Sm_getInputStream = "SELECT T_DATA FROM TEMP_FILE WHERE T_CONTROL_INSTANCE_ID=@T_CONTROL_INSTANCE_ID AND T_NAME=@T_NAME";
        private static readonly string Sm_checkInputStream = "SELECT COUNT(T_ID) FROM TEMP_FILE WHERE T_CONTROL_INSTANCE_ID=@T_CONTROL_INSTANCE_ID AND T_NAME=@T_NAME";
        private static readonly string Sm_insertInputStream = "INSERT INTO TEMP_FILE(T_CONTROL_INSTANCE_ID,T_NAME,T_DATA) VALUES(@T_CONTROL_INSTANCE_ID,@T_NAME,@T_DATA)";
        #endregion

		public bool IsAlreadySaved { get; private set; }

		public string FileName { get; private set; }

		public Stream InputStream
		{
			get
			{
				// The query matches both the file id and the content hash, so it returns the data
				// of one specific upload.
				var parameters = new ADOParameter[]
				{
						new ADOParameter("@T_CONTROL_INSTANCE_ID",m_fileId,DbType.Guid),
						new ADOParameter("@T_NAME",_hash, DbType.AnsiString ),
				};

				var context = DataContext.Current("TEMP_FILE_DATA_CONTEXT");
				byte[] result = context.ExecuteScalar<byte[]>(Sm_getInputStream, parameters);

				// The caller receives a new MemoryStream over the fetched bytes and owns it.
				var ms = new MemoryStream(result);

				return ms;
			}

			private set
			{
				// ReadFromStream rewinds the stream, reads it fully and disposes it.
				byte[] data = ReadFromStream(value);
				_hash = Hash(data);

				var parameters = new List<ADOParameter>()
				{
					new ADOParameter("@T_CONTROL_INSTANCE_ID",m_fileId, DbType.Guid),
					new ADOParameter("@T_NAME", _hash, DbType.AnsiString ),
				};

				var context = DataContext.Current("TEMP_FILE_DATA_CONTEXT");
				// Counting existing rows with the same id and hash stops identical content being
				// inserted twice for one file id.
				var count = context.ExecuteScalar<int>(Sm_checkInputStream, parameters);

				if (count == 0)
				{
					using (value)
					{
						parameters.Add(new ADOParameter("@T_DATA", data, DbType.Binary));
						context.ExecuteNonQuery(Sm_insertInputStream, parameters);
					}
				}

				// The flag is set whether the row was inserted now or already existed.
				IsAlreadySaved = true;
			}
		}

        public CacheFile(Guid a_fileId, String a_fileName, Stream a_inputStream)
		{
			// The id has to be set before InputStream is assigned, because the setter uses
			// m_fileId in its queries.
			m_fileId = a_fileId;
			FileName = a_fileName;
			InputStream = a_inputStream;
		}

        public CacheFile(Guid a_fileId, HttpPostedFile a_httpPostedFile)
            : this(a_fileId, a_httpPostedFile.FileName, a_httpPostedFile.InputStream)
        { }

        /// <summary>
        /// Method for getting the cached file content from the database
        /// </summary>
        /// <param name="a_fileId">Optional id used instead of the current file id</param>
        /// <returns>Byte array of file</returns>
        public byte[] GetFile(Guid? a_fileId = null)
        {
            // The current id is saved here so the InputStream getter can run against another id
            // and this instance keeps its own afterwards.
            var guid = m_fileId;
            if (a_fileId != null)
            {
                m_fileId = (Guid)a_fileId;
            }
            // _hash does not change, so reading with another id finds only a row stored under that
            // id with the same content hash.
            var filedata = ReadFromStream(InputStream);
            m_fileId = guid;
			return filedata;
        }

		private static byte[] ReadFromStream(Stream a_stream)
		{
			// The passed stream is disposed when reading finishes, so callers cannot reuse it.
			using (a_stream)
			{
				int num1 = 0;
				// The stream must be seekable and report Length; the buffer is sized from Length,
				// which is cast to int.
				var buffer = new byte[a_stream.Length];
				var length = (int)a_stream.Length;
				a_stream.Seek(0, SeekOrigin.Begin);

				// Read may return fewer bytes than asked for, so the loop keeps reading until
				// length reaches 0 or Read returns 0.
				while (length > 0)
				{
					int num2 = a_stream.Read(buffer, num1, length);
					if (num2 == 0)
						break;
					length -= num2;
					num1 += num2;
				}

				return buffer;
			}
		}

		private static String Hash(byte[] input)
		{
			// The whole content is hashed, so only identical content gets the same name.
			byte[] hashBytes = new SHA1Managed().ComputeHash(input);

			// Each byte becomes two lowercase hex digits, so a 20-byte SHA-1 value gives a
			// 40-character name.
			return String.Join<String>("", hashBytes.Select<byte, string>(b => b.ToString("x2")).ToArray<string>());
		}
	}
}
