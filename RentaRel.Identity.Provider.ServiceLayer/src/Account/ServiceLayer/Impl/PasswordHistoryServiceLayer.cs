/*
 * Keeps a bounded history of each account's passwords and rejects reuse. The history size defaults
 * to 10 and is read once from the PasswordHistoryConfig section at construction. When the limit is
 * reached, saving removes one entry before inserting the new one. ValidatePassword checks a
 * candidate against the stored entries through the repository.
 */
using System.Configuration;
using Account.ServiceLayer.Interfaces;
using Account.ServiceLayer.Utils;
using Vip.DomainModel.Account;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Account.ServiceLayer.Impl
{
    public class PasswordHistoryServiceLayer : IPasswordHistoryServiceLayer
    {
        private const string CONFIG_SECTION = "PasswordHistoryConfig";

        private readonly IPasswordHistoryRepository m_passwordHistoryRepository;

        /// <summary>
        /// Used when the config section is missing or is not a PasswordHistoryConfig.
        /// </summary>
        private readonly int m_numberOfPasswordsInHistory = 10;

        public PasswordHistoryServiceLayer(IPasswordHistoryRepository a_passwordHistoryRepository)
        {
            m_passwordHistoryRepository = a_passwordHistoryRepository;

            var config = ConfigurationManager.GetSection(CONFIG_SECTION) as PasswordHistoryConfig;

            if (config != null)
            {
                m_numberOfPasswordsInHistory = config.NumberOfPasswordsInHistory;
            }
        }

        public void SavePassword(int a_accountId, string a_password)
        {
            SavePasswordInternal(a_accountId, a_password, false);
        }

        public void SaveHashedPassword(int a_accountId, string a_password)
        {
            SavePasswordInternal(a_accountId, a_password, true);
        }

        /// <summary>
        /// Hashed values are stored as given, and plain ones go through SetPassword. The delete and
        /// the insert share one ContinueTransaction scope.
        /// </summary>
        private void SavePasswordInternal(int a_accountId, string a_password, bool a_isHashed)
        {
            var account = DataContext.Current().GetById<Vip.DomainModel.Account.Account>(a_accountId);

            var history = new PasswordHistory { Account = account };

            if (a_isHashed)
            {
                history.Password = a_password;
            }
            else
            {
                history.SetPassword(a_password);
            }

            var accountPasswords = m_passwordHistoryRepository.GetByAccountId(a_accountId);

            using (DataContext.Current().ContinueTransaction())
            {
                // Each save removes only one entry, the first the repository returns. With a limit
                // of 10 and 10 entries stored, the count stays at 10. If the limit is lowered
                // below the stored count, the count never shrinks.
                if (accountPasswords.Count >= m_numberOfPasswordsInHistory)
                {
                    var passwordToDelete = accountPasswords[0];
                    DataContext.Current().DeleteById<PasswordHistory>(passwordToDelete.Id);
                }

                DataContext.Current().Insert(history);
            }
        }

        public bool ValidatePassword(int a_accountId, string a_password)
        {
            // A stored match for this account and password raises PasswordDuplicate and returns
            // false.
            if(m_passwordHistoryRepository.GetByAccountIdPassword(a_accountId, a_password) != null)
            {
                DomainEvents.PasswordDuplicate.Raise();
                return false;
            }
            return true;
        }
    }
}
