/*
 * Encrypts byte arrays with a chosen symmetric algorithm and offers a text helper that returns
 * Base64. Encrypt passes the stored IV and the AutoGen flag to an EncryptTransformer and obtains
 * an ICryptoTransform for the key. It then streams the data through a CryptoStream into memory and
 * copies the transformer's Key and IV back into the instance fields. EncryptText is the usual
 * entry point: it sets the IV from an ASCII string, encodes the text as UTF-16 and returns the
 * ciphertext as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RentaRel.Framework.Mvc.Security
{
    /// <summary>
    /// This class allows you to encrypt your data with a chosen algorithm.
    /// 
    /// TO SEND SECURE DATA:
    ///   byte[] arrDataEncrypt=new Encryptor(EncryptionAlgorithm.Rijndael).Encrypt(arrDecrypted, arrKey);
    ///	
    ///   Note that the data to encode must be an array of bytes.  This allows
    ///   for encrypting files, text, or anything else you need to encode.
    /// </summary>
    public class Encryptor
    {
        private EncryptTransformer m_etTransformer;
        private byte[] m_byInitVec;

        private byte[] m_byEncKey;

        private static bool Sm_bAutoGen;

        private static bool AutoGen {
            get {
                return Sm_bAutoGen;
            }
            set {
                Sm_bAutoGen = value;
            }
        }

        /// <summary>
        /// Create a Encryptor that can encrypt with a specific 
        /// algorithm by retrieving the needed EncryptTransformer.
        /// </summary>
        public Encryptor(EncryptionAlgorithm a_algId) {
            m_etTransformer=new EncryptTransformer(a_algId);
        }

        /// <summary>
        /// Encrypt a data array.
        /// </summary>
        /// <param name="a_arrBytesData">
        /// Bytes of data to be encrypted.
        /// </param>
        /// <returns>
        /// Bytes of encrypted data).
        /// </returns>
        public Byte[] Encrypt(Byte[] a_arrBytesData, byte[] a_arrBytesKey) {
            MemoryStream ms=new MemoryStream();
            m_etTransformer.IV=m_byInitVec;
            //This value will be used by the transformer to
            //determin whether to auto generate data
            m_etTransformer.AutoGen = AutoGen;
            
            ICryptoTransform ict = m_etTransformer.GetCryptoServiceProvider(a_arrBytesKey);
            CryptoStream cs =
                new CryptoStream(ms, ict, CryptoStreamMode.Write);

            try {
                // A write failure is rethrown as a plain Exception that carries only the original
                // message.
                cs.Write(a_arrBytesData,0,a_arrBytesData.Length);
            }
            catch(Exception err) {
                throw new Exception("Error while writing encrypted data to the stream: \n" +
                    err.Message);
            }

            m_byEncKey = m_etTransformer.Key;
            m_byInitVec = m_etTransformer.IV;

            // FlushFinalBlock writes the padded last block; without it the output would lack its
            // final block. MemoryStream.ToArray still works after Close.
            cs.FlushFinalBlock();
            cs.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// Encrypt some text and return a string suitable for passing in a URL.
        /// </summary>
        /// <returns>
        /// Base64 encoded string of encrypted data.
        /// </returns>
        public static string EncryptText(string a_strData, EncryptionAlgorithm a_eAlg, string a_strKey, string a_strInitializationVector) {
            Encryptor dcCipher=new Encryptor(a_eAlg);

            dcCipher.m_byInitVec = a_strInitializationVector != null ? Encoding.ASCII.GetBytes(a_strInitializationVector) : null;

            // Text bytes are UTF-16, so the matching decryption must decode with the same
            // encoding. Key and IV strings are read as ASCII, and a null key or null text is
            // passed on as null.
            byte[] encryptedbytes = dcCipher.Encrypt(a_strData != null ? Encoding.Unicode.GetBytes(a_strData) : null, a_strKey != null ? Encoding.ASCII.GetBytes(a_strKey) : null);

            // Base64 can contain +, / and =, so a caller that puts this value in a URL must escape
            // it.
            return Convert.ToBase64String(encryptedbytes);
        }
    }
}
