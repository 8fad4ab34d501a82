/*
 * Supplies the shared state and defaulting logic for building symmetric cipher transforms, plus
 * the decryption side. A CryptTransformer holds the chosen algorithm, the IV and an AutoGen flag.
 * Before a transform is created, SetDefaultValues fills a missing IV and key with fixed ASCII
 * values sized for the algorithm, unless AutoGen is set. DecryptTransformer takes its IV through a
 * setter, and GetCryptoServiceProvider then applies those defaults and returns a CBC-mode
 * decryptor for DES, TripleDES, RC2 or Rijndael.
 */
using System.Security.Cryptography;
using System.Text;

namespace RentaRel.Framework.Mvc.Security
{
    /// <summary>
    /// Cipher transformer superclass to be used by Encryptor and Decryptor.
    /// </summary>
    public class CryptTransformer
    {

        /// <summary>
        /// identifier of one of the built-in cryptography service providers.
        /// </summary>
        protected EncryptionAlgorithm algorithmID;

        //Store the algorithm identifier.  This will be used to determine 
        //which .net cryptography service provider to invoke.

        /// <summary>
        /// initialization vector.  Basically this means,IV.
        /// </summary>
        protected byte[] initVec;
        /// <summary>
        /// When true, SetDefaultValues leaves the IV and key untouched. It starts false, so
        /// defaults apply unless a caller sets AutoGen.
        /// </summary>
        private bool m_bAutoGen;

        /// <summary>
        /// Sets whether default values are skipped.
        /// </summary>
        public bool AutoGen {
            set { m_bAutoGen=value; }
        }

        /// <summary>
        /// Create a CryptTransformer with a specific algorithm
        /// </summary>
        /// <param name="a_ecCryptId">
        /// This will determine which type of
        /// .net cryptographic object is returned 
        /// by the child classes in response to 
        /// requests for ICryptoTransform
        /// objects.
        /// </param>
        public CryptTransformer(EncryptionAlgorithm a_ecCryptId) {
            algorithmID=a_ecCryptId;
        }
        
        /// <summary>
        /// The key is passed by ref so a replacement default reaches the caller's variable; the IV
        /// is written to the initVec field instead.
        /// </summary>
        internal void SetDefaultValues(ref byte[] a_arrBytesKey) {
            if (!m_bAutoGen) {
                // A null IV and an empty IV are treated alike. A non-empty IV is kept as given,
                // whatever its length.
                if (initVec==null||initVec.Length==0) {
                    switch (algorithmID) {
                        case EncryptionAlgorithm.Des:
                        case EncryptionAlgorithm.Rc2:
                        case EncryptionAlgorithm.TripleDes:
                            // Eight ASCII bytes, matching the block size of DES, RC2 and
                            // TripleDES, which is the IV length CBC needs.
                            initVec = Encoding.ASCII.GetBytes("IV_8BYTE"); 
                            break;
                        case EncryptionAlgorithm.Rijndael:
                            // Sixteen bytes, matching Rijndael's default 128-bit block.
                            initVec = Encoding.ASCII.GetBytes("IV_16BYTE_PLCHLD");
                            break;
                        default:
                            throw new CryptographicException("Algorithm ID '" +
                                algorithmID.ToString() + "' not supported.");
                    }
                }

                // Key lengths group differently from the IV: DES and RC2 get 8 bytes, while
                // TripleDES and Rijndael get 16 bytes, a two-key TripleDES key and a 128-bit
                // Rijndael key.
                if (a_arrBytesKey==null||a_arrBytesKey.Length==0) {
                    switch (algorithmID) {
                        case EncryptionAlgorithm.Des:
                        case EncryptionAlgorithm.Rc2:
                            a_arrBytesKey=Encoding.ASCII.GetBytes("KEY8BYTE"); 
                            break;
                        case EncryptionAlgorithm.Rijndael:
                        case EncryptionAlgorithm.TripleDes:
                            a_arrBytesKey=Encoding.ASCII.GetBytes("KEY_16BYTE_PLCHD"); 
                            break;
                        default:
                            throw new CryptographicException("Algorithm ID '" +
                                algorithmID.ToString() + "' not supported.");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cipher transformer subclass to be used by Decryptor.
    /// </summary>
    internal class DecryptTransformer : CryptTransformer {
        /// <summary>
        /// Set this before GetCryptoServiceProvider. Leaving it unset or empty lets the default IV
        /// take over.
        /// </summary>
        internal byte[] IV {
            set { initVec=value; }
        }

        internal DecryptTransformer(EncryptionAlgorithm deCryptId):base(deCryptId) {
        }

        /// <summary>
        /// Create an ICryptoTransform that can decrypt binary data.
        /// </summary>
        /// <param name="a_arrBytesKey">
        /// bytes of secret key.
        /// </param>
        /// <returns>
        /// ICryptoTransform implementor that can decrypt binary data.
        /// </returns>
        internal ICryptoTransform GetCryptoServiceProvider(byte[] a_arrBytesKey) {
            // Must run first, because it may replace the key and it sets initVec, which every
            // branch below reads.
            SetDefaultValues(ref a_arrBytesKey);
            switch(algorithmID) {
                case EncryptionAlgorithm.Des:
                    DESCryptoServiceProvider des=new DESCryptoServiceProvider();
                    // All four algorithms use CBC, so decryption succeeds only with the same key
                    // and IV that were used to encrypt.
                    des.Mode=CipherMode.CBC;
                    // DES receives key and IV through properties, the others through
                    // CreateDecryptor arguments; either way the decryptor uses the given pair.
                    des.Key=a_arrBytesKey;
                    des.IV=initVec;
                    return des.CreateDecryptor();
                case EncryptionAlgorithm.TripleDes:
                    TripleDESCryptoServiceProvider tDes=new TripleDESCryptoServiceProvider();
                    tDes.Mode=CipherMode.CBC;
                    return tDes.CreateDecryptor(a_arrBytesKey,initVec);
                case EncryptionAlgorithm.Rc2:
                    RC2CryptoServiceProvider rc2=new RC2CryptoServiceProvider();
                    rc2.Mode=CipherMode.CBC;
                    return rc2.CreateDecryptor(a_arrBytesKey,initVec);
                case EncryptionAlgorithm.Rijndael:
                    RijndaelManaged rm=new RijndaelManaged();
                    rm.Mode=CipherMode.CBC;
                    return rm.CreateDecryptor(a_arrBytesKey,initVec);	
                default:
                    throw new CryptographicException("Algorithm ID '" +
                        algorithmID.ToString() + "' not supported.");
            }
        }
    }
}
