/*
 * Tracks failed sign-in attempts for user names that have no account, mirroring the lockout
 * counting of real accounts. Counts live in ApplicationCache under dummyUser followed by the name.
 * Once the count reaches BaseIdentityUserManager.FailedAccessAttempts, the entry is marked blocked
 * and stored again with BaseIdentityUserManager.LockoutTimeSpan.
 */
using RentaRel.Framework.Authorization.Providers;
using RentaRel.Framework.Authorization.Providers.Base;
using RentaRel.Framework.Caching;

namespace RentaRel.Framework.Mvc.Security
{
    /// <summary>
    /// Fejkowy użytkownik, w celu ukrycia przed atakującym faktu braku systemowego konta
    /// </summary>
    public static class DummyUser
    {
        private class DummyUserInfo
        {
            /// <summary>
            /// Pobiera lub ustawia ilość nieudanych prób
            /// </summary>
            public int FailedAccessAttempts { get; set; }
            /// <summary>
            /// Pobiera lub ustawia wartość, która określa czy konto jest zablokowane
            /// </summary>
            public bool IsBlocked { get; set; }
        }

        private const string Key = "dummyUser";

        /// <summary>
        /// Dodaje nieudaną próbę dla fejkowego użytkownika
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        public static bool AddFailedAccessAttempt(string userName)
        {
            var dummyKey = Key + userName;
            var user = ApplicationCache.Get<DummyUserInfo>(dummyKey);
            // The first failure for a name creates the entry; later calls change that same cached
            // object.
            if (user == null)
            {
                user = new DummyUserInfo();
                ApplicationCache.Insert(dummyKey, user);
            }

            // Once blocked, the counter stops increasing and every call returns true. Example:
            // with a limit of 3, the third failure sets IsBlocked and returns true, while the
            // first two return false.
            if (!user.IsBlocked && ++user.FailedAccessAttempts >= BaseIdentityUserManager.FailedAccessAttempts)
            {
                user.IsBlocked = true;
                ApplicationCache.Insert(dummyKey, user, BaseIdentityUserManager.LockoutTimeSpan);
                return true;
            }
            return user.IsBlocked;
        }
    }
}
