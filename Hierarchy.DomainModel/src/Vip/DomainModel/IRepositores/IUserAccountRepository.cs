/*
 * Declares a paged user account search by name, identifiers, address and application ids, and
 * exact lookups by login name, primary id and secondary id.
 */
using System.Collections.Generic;
using Vip.DomainModel.Account;

namespace Vip.DomainModel.IRepositores
{
    /// <summary>
    /// IUserAccountRepository
    /// </summary>
    public interface IUserAccountRepository
    {
        // Finds set of user accounts filtered by parameters
        IList<UserAccount> FindUserAccountsByParameters(
            string a_name,
            string a_surname,
            string a_firstName,
            string a_primaryIdent,
            string a_secondaryIdent,
            string a_city,
            string a_zipCode,
            string a_street,
            string a_streetNo,
            int[] a_applications,
            int? a_accountId,
            int? a_start,
            int? a_records,
            string a_strOrderBy,
            bool? a_bAscending,
            out int a_allItemCount);

        /// <summary>
        /// Each single lookup returns one UserAccount; what happens when none or several match is
        /// left to the implementation.
        /// </summary>
        UserAccount GetByName(string a_loginName);

        UserAccount GetByPrimaryId(string a_primaryId);

        UserAccount GetBySecondaryId(string a_secondaryId);
    }

}
