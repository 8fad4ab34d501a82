/*
 * Builds a CBC-mode encryptor for the algorithm chosen at construction, and records the key and IV
 * it used so a caller can read them back for decryption. GetCryptoServiceProvider passes the key
 * through SetDefaultValues, then creates the provider for the algorithm. Each branch applies the
 * given key or keeps the one the provider generated, and does the same with the IV held in the
 * base field initVec. Read Key and IV only after the call.
 */
#pragma warning disable

using System;
using System.Security.Cryptography;

namespace RentaRel.Framework.Security.Encryption
{
	[System.Obsolete("nieużywany")]
	internal class EncryptTransformer : CryptTransformer
	{
		/// <summary>
		/// Set only by GetCryptoServiceProvider; until then it is null.
		/// </summary>
		byte[] m_encKey;
		/// <summary>
		/// An IV set before the call is used by the encryptor; if it is left null, the provider's
		/// IV is stored here.
		/// </summary>
		internal byte[] IV
		{
			get { return this.initVec; }
			set { this.initVec = value; }
		}
		internal byte[] Key
		{
			get { return this.m_encKey; }
		}

		
		internal EncryptTransformer(EncryptionAlgorithm a_algId) : base (a_algId){

		}

		

		internal ICryptoTransform GetCryptoServiceProvider(byte[] a_arrBytesKey)
		{
			SetDefaultValues(ref a_arrBytesKey);

			switch (this.algorithmID)
			{
				case EncryptionAlgorithm.Des:
					DES des = new DESCryptoServiceProvider(); //暗号化関連の変数作成
					des.Mode = CipherMode.CBC;
					//キーがあるか
					if (a_arrBytesKey == null)
					{
						this.m_encKey = des.Key;
					}
					else
					{
						des.Key = a_arrBytesKey;
						this.m_encKey = des.Key ;
					}
					//initVecがあるか
					if (initVec == null)
					{
						initVec = des.IV;
					}
					else
					{
						des.IV = initVec;
					}

					return des.CreateEncryptor();
				

				case EncryptionAlgorithm.TripleDes:
					TripleDES tdes = new TripleDESCryptoServiceProvider();
					tdes.Mode = CipherMode.CBC;
					//キーがあるか
					if (a_arrBytesKey == null)
					{
						this.m_encKey = tdes.Key;
					}
					else
					{
						tdes.Key = a_arrBytesKey;
						this.m_encKey = tdes.Key;
					}
					//initVecがあるか
					if (this.initVec == null  || this.initVec.Length == 0)
					{
						this.initVec = tdes.IV;
					}
					else
					{
						tdes.IV = initVec;
					}

					return tdes.CreateEncryptor();
				

				case EncryptionAlgorithm.Rc2:
					RC2 rc2 = new RC2CryptoServiceProvider();
					rc2.Mode = CipherMode.CBC;
					//キーがあるか
					if (a_arrBytesKey == null)
					{
						this.m_encKey = rc2.Key;
					}
					else
					{
						rc2.Key = a_arrBytesKey;
						this.m_encKey = rc2.Key;
					}
					//initVecがあるか
					if (initVec == null)
					{
						initVec = rc2.IV;
					}
					else
					{
						rc2.IV = initVec;
					}

					return rc2.CreateEncryptor();


				case EncryptionAlgorithm.Rijndael:
					Rijndael rijn = new RijndaelManaged();
					rijn.Mode = CipherMode.CBC;
					//キーがあるか
					if (a_arrBytesKey == null)
					{
						this.m_encKey = rijn.Key;
					}
					else
					{
						rijn.Key = a_arrBytesKey;
						this.m_encKey = rijn.Key;
					}
					//あるかどうか
					if (initVec == null)
					{
						initVec = rijn.IV;
					}
					else
					{
						rijn.IV = initVec;
					}

					return rijn.CreateEncryptor();
				
				default :
					// Unlisted algorithm IDs throw here, and no key or IV is recorded.
					throw new CryptographicException("Algorithm ID '" + this.algorithmID + "' not supported.");
			}
		}
	}
}
