/*
 * Declares a paged search of system accounts by name, system name and contact, and exact lookups
 * by name and by system name.
 */
using System.Collections.Generic;
using Vip.DomainModel.Account;

namespace Vip.DomainModel.IRepositores
{
    public interface ISystemAccountRepository
    {
        // Finds set of system accounts filtered by parameters
        IList<SystemAccount> FindSystemAccountsByParameters(
            string a_name,
            string a_systemName,
            string a_contactFirstName,
            string a_contactSurname,
            int? a_start,
            int? a_records,
            string a_strOrderBy,
            bool? a_bAscending,
            out int a_allItemCount);

        SystemAccount GetByName(string a_name);

        /// <summary>
        /// Its parameter is named a_name though the method looks up by system name.
        /// </summary>
        SystemAccount GetBySystemName(string a_name);
    }
}
