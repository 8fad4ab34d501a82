/*
 * Declares account lookups by name and two paged searches that each return a total count.
 */
using System.Collections.Generic;
using Vip.DomainModel.Account;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// Interface that defines what IAccountRepository must be able to do with regards to Account Entities.
    /// </summary>
    public interface IAccountRepository
    {
        /// <summary>
        /// Account.Account is qualified because inside Vip.DomainModel the name Account resolves to
        /// the namespace before the imported type.
        /// </summary>
        Account.Account GetByName(string a_name);

        /// <summary>
        /// Returns IList, whereas FindByParameters returns IEnumerable, so only this result can be
        /// indexed without enumerating it.
        /// </summary>
        IList<Account.Account> Find(
            int? a_appId,
            string a_name,
            string a_surname,
            string a_firstName,
            int? a_roleId,
            int[] a_filterByApps,
            int? a_accountId,
            int? a_start,
            int? a_records,
            string a_order,
            bool? a_orderBy,
            out int a_totalCount);

        IEnumerable<Account.Account> FindByParameters(
            string a_firstName,
            string a_lastName,
            string a_primaryId,
            string a_secondaryId,
            int[] a_filterByApps,
            int? a_accountId,
            int? a_start,
            int? a_records,
            string a_strOrderBy,
            bool? a_bAscending,
            out int a_totalCount);
    }
}
