using System.Security.Cryptography;

namespace RentaRel.Framework.Mvc.Security
{
    /// <summary>
    /// Cipher transformer subclass to be used by Encryptor (the counterpart of DecryptTransformer).
    /// </summary>
    internal class EncryptTransformer : CryptTransformer
    {
        /// <summary>
        /// The key used by the last call: either the one passed in or the one the provider
        /// generated.
        /// </summary>
        private byte[] m_encKey;

        internal byte[] IV
        {
            get { return initVec; }
            set { initVec = value; }
        }

        internal byte[] Key
        {
            get { return m_encKey; }
        }

        internal EncryptTransformer(EncryptionAlgorithm a_algId) : base(a_algId)
        {
        }

        /// <summary>
        /// Create an ICryptoTransform that can encrypt binary data (CBC). A null key or IV is
        /// replaced by one the provider generates; both are kept so Key and IV can be read back.
        /// </summary>
        /// <param name="a_arrBytesKey">bytes of secret key.</param>
        internal ICryptoTransform GetCryptoServiceProvider(byte[] a_arrBytesKey)
        {
            SetDefaultValues(ref a_arrBytesKey);
            SymmetricAlgorithm algorithm;
            switch (algorithmID)
            {
                case EncryptionAlgorithm.Des:
                    algorithm = new DESCryptoServiceProvider();
                    break;
                case EncryptionAlgorithm.TripleDes:
                    algorithm = new TripleDESCryptoServiceProvider();
                    break;
                case EncryptionAlgorithm.Rc2:
                    algorithm = new RC2CryptoServiceProvider();
                    break;
                case EncryptionAlgorithm.Rijndael:
                    algorithm = new RijndaelManaged();
                    break;
                default:
                    throw new CryptographicException("Algorithm ID '" + algorithmID + "' not supported.");
            }
            algorithm.Mode = CipherMode.CBC;
            if (a_arrBytesKey != null)
            {
                algorithm.Key = a_arrBytesKey;
            }
            m_encKey = algorithm.Key;
            if (initVec == null || initVec.Length == 0)
            {
                initVec = algorithm.IV;
            }
            else
            {
                algorithm.IV = initVec;
            }
            return algorithm.CreateEncryptor();
        }
    }
}
