using System.Collections.Generic;
using Vip.DomainModel.Account;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Defines what the IPasswordHistoryRepository need to be able to do with regards to PasswordHistory
    /// object.
    /// </summary>
    public interface IPasswordHistoryRepository
    {
        /// <summary>
        /// Every stored password-history entry for an account.
        /// </summary>
        IList<PasswordHistory> GetByAccountId(int a_accountId);


        /// <summary>
        /// Takes the password value itself as the lookup key alongside the account id.
        /// </summary>
        PasswordHistory GetByAccountIdPassword(int a_accountId, string a_password);

    }
}
