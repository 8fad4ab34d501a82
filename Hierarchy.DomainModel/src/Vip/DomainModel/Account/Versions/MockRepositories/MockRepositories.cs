/*
 * Repository classes for accounts, logins, system accounts and user accounts. Every method throws
 * NotImplementedException. They let code that needs IAccountRepository, ILoggingRepository,
 * ISystemAccountRepository or IUserAccountRepository be constructed, but any call fails at run
 * time. None of the classes holds state.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Vip.DomainModel.IRepositores;
using Hierarchy.DomainModel;


namespace Vip.DomainModel.Account.Versions.MockRepositories
{
    public class MockAccountRepository : IAccountRepository
    {
        public Account GetByName(string a_name)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The out parameter needs no assignment because the body only throws. Any body that
        /// returns normally must assign a_totalCount first.
        /// </summary>
        public IList<Vip.DomainModel.Account.Account> Find(int? a_appId, string a_name, string a_surname, string a_firstName, int? a_roleId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_totalCount)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<Vip.DomainModel.Account.Account> FindByParameters(string a_firstName, string a_lastName, string a_primaryId, string a_secondaryId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// A caller gets the exception, never a LastLogging or null.
    /// </summary>
    public class MockLoggingRepository : ILoggingRepository
    {
        public LastLogging GetLastLoggingByLoginName(string a_loginName)
        {
            throw new NotImplementedException();
        }
    }

    public class MockSystemAccountRepository : ISystemAccountRepository
    {
        /// <summary>
        /// Like every method in this class, it throws before a_allItemCount is assigned.
        /// </summary>
        public IList<SystemAccount> FindSystemAccountsByParameters(string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_allItemCount)
        {
            throw new NotImplementedException();
        }

        public SystemAccount GetByName(string a_name)
        {
            throw new NotImplementedException();
        }

        public SystemAccount GetBySystemName(string a_name)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Each lookup throws instead of returning, so a caller never receives null or an empty list
    /// from this class.
    /// </summary>
    public class MockUserAccountRepository : IUserAccountRepository
    {
        public IList<UserAccount> FindUserAccountsByParameters(string a_name, string a_surname, string a_firstName, string a_primaryIdent, string a_secondaryIdent, string a_city, string a_zipCode, string a_street, string a_streetNo, int[] a_applications, int? a_accountId, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_allItemCount)
        {
            throw new NotImplementedException();
        }

        public UserAccount GetByName(string a_loginName)
        {
            throw new NotImplementedException();
        }

        public UserAccount GetByPrimaryId(string a_primaryId)
        {
            throw new NotImplementedException();
        }

        public UserAccount GetBySecondaryId(string a_secondaryId)
        {
            throw new NotImplementedException();
        }
    }
}
