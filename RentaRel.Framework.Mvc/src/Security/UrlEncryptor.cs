/*
 * Protects query strings in generated URLs and reverses that on incoming ones, driven by
 * SecurityMvcWebConfigurationSection settings. With EncryptQueryString on, EncryptUrl replaces the
 * query with params, the Base64 Rijndael ciphertext from Encryptor, and h, an HMAC-SHA1 of that
 * ciphertext. With it off, the query is only re-escaped. DecryptUrl and DecryptQueryString first
 * ask VerifyQueryString whether the URL needs decoding, then check the HMAC before decrypting
 * through Decryptor.
 */
using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using RentaRel.Framework.Mvc.ConfigurationSections;
using RentaRel.Framework.Mvc.Resources;
using JalreBex.Framework.Mvc.Security;

namespace RentaRel.Framework.Mvc.Security
{
    /// <summary>
    /// Kodowanie/dekodowanie danych przekazywanych w adresie URL
    /// </summary>
    public static class UrlEncryptor
    {
        private static byte[] m_key;

        private static byte[] Key
        {
            get
            {
                // Read from configuration on first use and never refreshed, so a running process
                // does not pick up a changed UrlEncryptionHmacKey.
                if (m_key == null)
                {
                    m_key = Encoding.ASCII.GetBytes(SecurityMvcWebConfigurationSection.Current.UrlEncryptionHmacKey);
                }
                return m_key;
            }
        }

        #region Encryption
        public static string EncryptUrl(this string a_strUrl)
        {
            // Empty URLs, URLs without a query, and URLs already holding exactly params and h are
            // returned unchanged, so a second call leaves the URL as it is.
            if (string.IsNullOrEmpty(a_strUrl) || !a_strUrl.Contains("?") || IsEncrypted(a_strUrl.Split('?')))
            {
                return a_strUrl;
            }

            if (!SecurityMvcWebConfigurationSection.Current.EncryptQueryString)
            {
                return EncodeQueryString(a_strUrl);
            }
            
            var parts = a_strUrl.Split('?');
            var encrypted = Encrypt(parts[1]);
            string hash;
            // The HMAC covers the UTF-16 bytes of the unescaped Base64 ciphertext, and CheckHMAC
            // must hash those same bytes for the values to match.
            using (HMAC hmac = new HMACSHA1(Key))
            {
                var bytes = Encoding.Unicode.GetBytes(encrypted);
                hash = Convert.ToBase64String(hmac.ComputeHash(bytes));
            }
            // Example: /Orders/Details?id=5 becomes /Orders/Details?params=X&h=Y, where X and Y
            // are the escaped ciphertext and hash.
            return $"{parts[0]}?params={Uri.EscapeDataString(encrypted)}&h={Uri.EscapeDataString(hash)}";
        }
        
        public static string DecryptUrl(string a_strUrl)
        {
            // VerifyQueryString returns true when nothing needs decoding: encryption off, no
            // query, or an unencrypted query that configuration allows. It throws for an
            // unencrypted query that is not allowed, and returns false only for the params/h form.
            if (VerifyQueryString(a_strUrl))
            {
                return a_strUrl;
            }

            var parts = a_strUrl.Split('?');
            var subParts = parts[1].Split('&');
            // The ciphertext follows params=, whose seven characters are skipped. The HMAC is
            // checked before any decryption is tried.
            var encrypted = subParts[0].Substring(subParts[0].IndexOf("params=") + 7);
            CheckHMAC(subParts, encrypted);

            var decrypted = Decrypt(Uri.UnescapeDataString(encrypted));

            return $"{parts[0]}?{decrypted}";
        }

        public static NameValueCollection DecryptQueryString(string a_strUrl)
        {
            if (VerifyQueryString(a_strUrl))
            {
                return !a_strUrl.Contains("?") ? new NameValueCollection() : GetQueryString(a_strUrl);
            }

            // Splits the whole URL, so parts[0] still includes the path and ?params=. Taking the
            // text after params= still isolates the ciphertext.
            var parts = a_strUrl.Split('&');
            var encrypted = parts[0].Substring(parts[0].IndexOf("params=") + 7);
            CheckHMAC(parts, encrypted);
            return HttpUtility.ParseQueryString(Decrypt(Uri.UnescapeDataString(encrypted)));
        }

        private static string Encrypt(string a_strData)
        {
            return Encryptor.EncryptText(a_strData, EncryptionAlgorithm.Rijndael, SecurityMvcWebConfigurationSection.Current.UrlEncrytpionKey, SecurityMvcWebConfigurationSection.Current.UrlEncryptionInitializationVector);
        }
        
        private static void CheckHMAC(string[] a_parameters, string a_strEncryptedQuery)
        {
            // The hash must be the second &-separated segment. A missing h fails with
            // Lang.InvalidNavigationParameters, the same as a wrong hash.
            if (a_parameters.Length <= 1 || !a_parameters[1].Contains("h="))
            {
                throw new ArgumentException(Lang.InvalidNavigationParameters);
            }

            // Skips the two characters of h=. The received hash is unescaped before comparison
            // because EncryptUrl escaped it.
            var encrypted = a_parameters[1].Substring(a_parameters[1].IndexOf("h=") + 2);
            using (HMAC hmac = new HMACSHA1(Key))
            {
                //a_strEncryptedQuery to wartosc przed odkodowaniem Uri.EscapeDataString, dlaczego? Nie wiem, ale to z enkod URL dodatkowo psuje cała wartość przez co hash sie nie zgadzał
                var bytes = Encoding.Unicode.GetBytes(Uri.UnescapeDataString(a_strEncryptedQuery));
                var hash = Convert.ToBase64String(hmac.ComputeHash(bytes));
                if (hash != Uri.UnescapeDataString(encrypted))
                {
                    throw new ArgumentException(Lang.InvalidNavigationParameters);
                }
            }
        }

        private static string Decrypt(string a_strData)
        {
            return Decryptor.DecryptText(a_strData, EncryptionAlgorithm.Rijndael, SecurityMvcWebConfigurationSection.Current.UrlEncrytpionKey, SecurityMvcWebConfigurationSection.Current.UrlEncryptionInitializationVector);
        }
        
        private static NameValueCollection GetQueryString(string a_strUrl)
        {
            // When the string has no ?, IndexOf returns -1 and the whole string is parsed; this is
            // how EncodeQueryString passes only the query part.
            return HttpUtility.ParseQueryString(a_strUrl.Substring(a_strUrl.IndexOf("?") + 1));
        }

        private static string EncodeQueryString(string a_strUrl)
        {
            if (!a_strUrl.Contains("?"))
            {
                return a_strUrl;
            }

            var parts = a_strUrl.Split('?');
            var collection = GetQueryString(parts[1]);

            var sb = new StringBuilder();
            foreach (var key in collection.AllKeys)
            {
                if (sb.Length > 0)
                { 
                    sb.Append("&"); 
                }
                // ParseQueryString has already decoded each value, so it is escaped once more
                // here. A key repeated in the query comes back as its values joined by commas, so
                // a=1&a=2 becomes a=1%2C2.
                sb.Append($"{key}={Uri.EscapeDataString(collection[key])}");
            }
            return $"{parts[0]}?{sb}";
        }
        #endregion

        #region Checkings
        public static bool IsEncrypted(string[] a_urlParts)
        {
            var splitted = a_urlParts[1].Split('&');
            // Example: params=X&h=Y counts as encrypted, while params=X alone or params=X&h=Y&z=1
            // does not. The array must have at least two elements.
            return splitted.Length == 2 && splitted[0].Split('=')[0] == "params" && splitted[1].Split('=')[0] == "h";
        }

        public static void VerifyUrl(string a_strUrl)
        {
            if (SecurityMvcWebConfigurationSection.Current.EncryptQueryString && a_strUrl.Contains("?") && !SecurityMvcWebConfigurationSection.Current.AllowUnencryptedQueryString && !IsEncrypted(a_strUrl.Split('?')))
            {
                throw new ArgumentException(Lang.InvalidNavigationParameters);
            }
        }

        private static bool VerifyQueryString(string a_strUrl)
        {
            if (!SecurityMvcWebConfigurationSection.Current.EncryptQueryString || !a_strUrl.Contains("?"))
            {
                return true;
            }

            if (!IsEncrypted(a_strUrl.Split('?')))
            {
                if (SecurityMvcWebConfigurationSection.Current.AllowUnencryptedQueryString)
                {
                    return true;
                }
                throw new ArgumentException(Lang.InvalidNavigationParameters);
            }
            return false;
        }
        #endregion
    }
}
