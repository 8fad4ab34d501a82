#pragma warning disable

using System.Security.Cryptography;
using System.Text;

namespace RentaRel.Framework.Security.Encryption
{
	/// <summary>
	/// Cipher transformer superclass to be used by Encryptor and Decryptor.
	/// </summary>
	[System.Obsolete("nieużywany")]
	internal class CryptTransformer
	{
		/// <summary>
		/// identifier of one of the built-in cryptography service providers.
		/// </summary>
		protected EncryptionAlgorithm algorithmID;

		/// <summary>
		/// initialization vector.
		/// </summary>
		protected byte[] initVec;
		private bool m_bAutoGen;

		/// <summary>
		/// Sets whether default values are skipped, so that the provider generates a missing key and IV.
		/// </summary>
		public bool AutoGen
		{
			set { m_bAutoGen = value; }
		}

		/// <summary>
		/// Create a CryptTransformer with a specific algorithm
		/// </summary>
		internal CryptTransformer(EncryptionAlgorithm a_ecCryptId)
		{
			algorithmID = a_ecCryptId;
		}

		/// <summary>
		/// Unless <see cref="AutoGen"/> is set, fills a missing IV and key with the fixed defaults for the algorithm.
		/// </summary>
		internal void SetDefaultValues(ref byte[] a_arrBytesKey)
		{
			if (m_bAutoGen)
				return;

			if (initVec == null || initVec.Length == 0)
			{
				switch (algorithmID)
				{
					case EncryptionAlgorithm.Des:
					case EncryptionAlgorithm.Rc2:
					case EncryptionAlgorithm.TripleDes:
						initVec = Encoding.ASCII.GetBytes("IV_8BYTE");
						break;
					case EncryptionAlgorithm.Rijndael:
						initVec = Encoding.ASCII.GetBytes("IV_16BYTE_PLCHLD");
						break;
					default:
						throw new CryptographicException("Algorithm ID '" + algorithmID + "' not supported.");
				}
			}

			if (a_arrBytesKey == null || a_arrBytesKey.Length == 0)
			{
				switch (algorithmID)
				{
					case EncryptionAlgorithm.Des:
					case EncryptionAlgorithm.Rc2:
						a_arrBytesKey = Encoding.ASCII.GetBytes("KEY8BYTE");
						break;
					case EncryptionAlgorithm.Rijndael:
					case EncryptionAlgorithm.TripleDes:
						a_arrBytesKey = Encoding.ASCII.GetBytes("KEY_16BYTE_PLCHD");
						break;
					default:
						throw new CryptographicException("Algorithm ID '" + algorithmID + "' not supported.");
				}
			}
		}
	}
}
