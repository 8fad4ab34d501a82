using System.IO;
using System.Security.Cryptography;
using System.Text;
using RentaRel.Framework.Mvc.Security;

namespace JalreBex.Framework.Mvc.Security
{
    /// <summary>
    /// Klasa odpowiedzialna za odkodowanie danych.
    /// </summary>
    public class Decryptor
    {
        /// <summary>
        /// The IV is copied into the transformer on every Decrypt call, so it must be set before
        /// Decrypt runs.
        /// </summary>
        private DecryptTransformer m_dtTransformer;

        private byte[] m_byInitVec; //tylko w srodku <- hack: tego nie powinno sie tu ustawiac

        /// <summary>
        /// This flag is static, so one value is shared by every Decryptor in the AppDomain.
        /// </summary>
        private static bool Sm_bAutoGen;

        private static bool AutoGen
        {
            get { return Sm_bAutoGen; }
            set { Sm_bAutoGen = value; }
        }

        public Decryptor(EncryptionAlgorithm a_eaAlgId)
        {
            m_dtTransformer = new DecryptTransformer(a_eaAlgId);
        }

        /// <summary>
        /// Metoda Decrypt służy do wywołania akcji odszyfrowania podanych danych,
        /// na ich postawie zostanie uruchomiony odpowiedni mechanizm odszyfrowania z
        /// zadanymi parametrami takimi jak klucz, tryb szyfrowania, definicja wymiany
        /// danych itd.
        /// </summary>
        /// <param name="a_arrBytesData">Dane, które mają podlegać odszyfrowaniu.</param>
        /// <param name="a_arrBytesKey">Klucz używany do uruchomienia mechanizmu odszyfrowania.</param>
        public byte[] Decrypt(byte[] a_arrBytesData, byte[] a_arrBytesKey)
        {
            MemoryStream memStr = new MemoryStream();

            //regulacja wektora poczatkowego
            m_dtTransformer.IV = m_byInitVec; //hack... :(

            m_dtTransformer.AutoGen = AutoGen;

            ICryptoTransform cryptoServiceProvider = m_dtTransformer.GetCryptoServiceProvider(a_arrBytesKey);
            CryptoStream cryStr = new CryptoStream(memStr, cryptoServiceProvider, CryptoStreamMode.Write);

            try
            {
                cryStr.Write(a_arrBytesData, 0, a_arrBytesData.Length);
            }
            catch (System.Exception e)
            {
                // Only the message of the original exception is kept.
                throw new System.Exception("Error while writing encrypted data to the stream: \n" + e.Message);
            }

            // The final block and its padding are processed only here, so padding or key errors
            // show up here rather than in the try above. Without this call ToArray would be
            // missing the tail of the plaintext.
            cryStr.FlushFinalBlock();
            cryStr.Close();

            return memStr.ToArray();
        }

        /// <summary>
        /// Metoda służy do odszyfrowania tekstu zakodowanego w Base64, używając algorytmu
        /// wskazanego przez enum typu EncryptionAlgorithm.
        /// </summary>
        /// <param name="a_strData">Zaszyfrowany tekst w postaci Base64.</param>
        /// <param name="a_eAlg">Rodzaj algorytmu szyfrowania.</param>
        /// <param name="a_strKey">Klucz używany do uruchomienia mechanizmu odszyfrowania.</param>
        /// <param name="a_strInitializationVector">Wektor inicjalizacyjny, dlugosc taka sama jak klucz</param>
        /// <returns>Odszyfrowany tekst.</returns>
        public static string DecryptText(string a_strData, EncryptionAlgorithm a_eAlg, string a_strKey, string a_strInitializationVector)
        {
            Decryptor decryptor = new Decryptor(a_eAlg);

            // The IV string is read as ASCII, one byte per character, so "abcd" gives 4 bytes. A
            // null string leaves the IV null.
            decryptor.m_byInitVec = a_strInitializationVector != null
                ? ASCIIEncoding.ASCII.GetBytes(a_strInitializationVector)
                : null; //hack...

            // Sprawdzenie czy klucz jest null'em
            byte[] byKey = a_strKey != null ? ASCIIEncoding.ASCII.GetBytes(a_strKey) : null;

            // The data must be valid Base64. A malformed string throws FormatException and null
            // throws ArgumentNullException.
            byte[] byteArray = decryptor.Decrypt(System.Convert.FromBase64String(a_strData), byKey);

            // The plaintext is read as UTF-16LE, two bytes per character, so 10 decrypted bytes
            // give 5 characters.
            return Encoding.Unicode.GetString(byteArray);
        }
    }
}
