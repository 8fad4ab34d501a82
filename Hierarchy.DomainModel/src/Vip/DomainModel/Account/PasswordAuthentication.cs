/*
 * Password authentication for an account that stores only a salted SHA-256 hash, kept as Base64 of
 * the 32 hash bytes followed by the salt bytes, and checks a candidate by hashing it again with
 * that stored salt. Authenticate takes a grace path once ExpirationDate has passed, which spends
 * one of a few post-expiry logins before the normal check. The normal check lowers MistakesLimit
 * on each wrong password and refills it on success. At zero every attempt fails, though
 * LastPasswordValid still records whether the password matched. ResetPassword and Update refill
 * both counters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using RentaRel.Framework.Environment;
using RentaRel.Framework.Exceptions;

namespace Vip.DomainModel.Account
{
    public class PasswordAuthentication : IAuthenticationProvider
    {
        public PasswordAuthentication()
        {
            RechargeMistakesLimit();
            RechargeLoginsAfterExpLimit();
            SetNewPassword(NewRandomPassword());
        }

        /// <summary>
        /// Used to split the stored bytes: the first 256 / 8 = 32 bytes are the hash and the rest
        /// is salt.
        /// </summary>
        private const int HASH_SIZE_IN_BITS_FOR_SHA256 = 256; //256 bits = 32 bytes
        private const int LOGINS_AFTER_EXPIRATIONS_LIMIT = 4;
        private const int MAX_SALT_SIZE = 8; //not including 8
        private const int MIN_SALT_SIZE = 4;
        private const int MISTAKES_START_LIMIT = 4;

        /// <summary>
        /// The constructor first sets a random password, and the initializer then replaces it with
        /// the stored hash from history, so both counters start at their initial limits.
        /// </summary>
        public static PasswordAuthentication FromHistory(PasswordHistory a_historyItem)
        {
            return new PasswordAuthentication()
                       {
                           Account = a_historyItem.Account,
                           Password = a_historyItem.Password
                       };
        }

        public virtual Account Account { get; set; }

        public virtual DateTime ExpirationDate { get; protected set; }

        public virtual int Id { get; set; }

        public virtual int LoginsAfterExpirationLimit { get; protected set; }

        public virtual int MistakesLimit { get; protected set; }

        public virtual bool LastPasswordValid { get; protected set; }

        //Password is now an sha256 hashed password, not a plain password
        protected virtual string Password { get; set; }

        public virtual bool Authenticate(object a_credentials)
        {
            // A non-string credential becomes null, which fails the check and still costs a
            // mistake.
            var password = a_credentials as string;
            if (ExpirationDate < DateTimeApp.Now)
            {
                return AfterExpirationAuthenticate(password);
            }
            return CommonAuthenticate(password);
        }

        public virtual bool ChangePassword(string a_oldPassword, string a_newPassword, int a_daysBeforeExpiration)
        {
            return ChangePassword(a_oldPassword, a_newPassword, DateTimeApp.Now.AddDays(a_daysBeforeExpiration));
        }

        public virtual bool ChangePassword(string a_oldPassword, string a_newPassword, DateTime a_expirationDate)
        {
            // A wrong old password counts as a failed login and lowers MistakesLimit.
            if (!CommonAuthenticate(a_oldPassword))
            {
                return false;
            }
            // SetNewPassword refills the after-expiration logins, and the successful check above
            // has already refilled the mistakes counter.
            SetNewPassword(a_newPassword);
            ExpirationDate = a_expirationDate;
            return true;
        }

        public virtual string ResetPassword()
        {
            var password = NewRandomPassword();
            SetNewPassword(password);
            RechargeLoginsAfterExpLimit();
            RechargeMistakesLimit();
            return password;
        }

        public virtual void Update(string a_password, DateTime a_expirationDate)
        {
            SetNewPassword(a_password);
            ExpirationDate = a_expirationDate;
            RechargeLoginsAfterExpLimit();
            RechargeMistakesLimit();
        }

        private bool AfterExpirationAuthenticate(string password)
        {
            // Once grace logins run out the result is always false and MistakesLimit is left
            // alone, but LastPasswordValid still shows whether the expired password was correct.
            if (LoginsAfterExpirationLimit <= 0)
            {
                LastPasswordValid = !string.IsNullOrEmpty(password) && VerifyHashWithPassword(password);
                return false;
            }
            // The decrement comes before the check, so wrong attempts also use up grace logins:
            // with a limit of 4, the fifth attempt after expiry fails even with the right
            // password.
            LoginsAfterExpirationLimit--;
            return CommonAuthenticate(password);
        }

        private bool CommonAuthenticate(string password)
        {
            // The match is computed before the limit is checked, so it is recorded even for a
            // locked-out account.
            LastPasswordValid = !string.IsNullOrEmpty(password) && VerifyHashWithPassword(password);
            if (MistakesLimit > 0)
            {
                if (LastPasswordValid)
                {
                    RechargeMistakesLimit();
                    return true;
                }
                MistakesLimit--;
            }
            return false;
        }

        /// <summary>
        /// With a null salt a new salt is drawn, which is how a password is stored; with the stored
        /// salt the same output is reproduced for verification. Example: a 5-byte salt gives 32 + 5
        /// = 37 bytes, or 52 Base64 characters.
        /// </summary>
        internal static string ComputePasswordHash(string a_password, byte[] a_saltBytes)
        {
            if (a_saltBytes == null)
            {
                // Random.Next excludes its upper bound, so the salt is 4 to 7 bytes long.
                a_saltBytes = new byte[new Random().Next(MIN_SALT_SIZE, MAX_SALT_SIZE)];
                new RNGCryptoServiceProvider().GetNonZeroBytes(a_saltBytes);
            }

            var sourceBytes = Encoding.UTF8.GetBytes(a_password);
            var saltedPlainText = new byte[sourceBytes.Length + a_saltBytes.Length];

            for (var i = 0; i < sourceBytes.Length; i++)
            {
                saltedPlainText[i] = sourceBytes[i];
            }
            for (var i = 0; i < a_saltBytes.Length; i++)
            {
                saltedPlainText[sourceBytes.Length + i] = a_saltBytes[i];
            }

            var sha256 = new SHA256Managed();
            var hash = sha256.ComputeHash(saltedPlainText);
            var hashAndSalt = new byte[hash.Length + a_saltBytes.Length];

            for (var i = 0; i < hash.Length; i++)
            {
                hashAndSalt[i] = hash[i];
            }
            for (var i = 0; i < a_saltBytes.Length; i++)
            {
                hashAndSalt[hash.Length + i] = a_saltBytes[i];
            }
            return Convert.ToBase64String(hashAndSalt);
        }

        private static string NewRandomPassword()
        {
            // 12 bytes encode to exactly 16 Base64 characters with no padding.
            var passwordBytes = new byte[12];
            new RNGCryptoServiceProvider().GetBytes(passwordBytes);
            return Convert.ToBase64String(passwordBytes);
        }

        private void RechargeLoginsAfterExpLimit()
        {
            LoginsAfterExpirationLimit = LOGINS_AFTER_EXPIRATIONS_LIMIT;
        }

        private void RechargeMistakesLimit()
        {
            MistakesLimit = MISTAKES_START_LIMIT;
        }

        private void SetNewPassword(string a_password)
        {
            // A new salt is drawn on every call, so setting the same password twice stores
            // different strings.
            Password = ComputePasswordHash(a_password, null);
            RechargeLoginsAfterExpLimit();
        }

        private bool VerifyHashWithPassword(string a_plainText)
        {
            var passwordBytesArray = Convert.FromBase64String(Password);
            // Whatever follows the 32 hash bytes is salt, so salts of any length are read back
            // correctly.
            var saltBytesArray = new byte[passwordBytesArray.Length - HASH_SIZE_IN_BITS_FOR_SHA256 / 8];

            for (var i = 0; i < saltBytesArray.Length; i++)
            {
                saltBytesArray[i] = passwordBytesArray[HASH_SIZE_IN_BITS_FOR_SHA256 / 8 + i];
            }
            var hashedPlainText = ComputePasswordHash(a_plainText, saltBytesArray);
            // The strings match only if the hashes match, because the same salt is appended to
            // both.
            return Password == hashedPlainText;
        }
    }
}
