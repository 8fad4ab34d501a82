/*
 * Serves account lookups to callers holding the VIP_USER_EDT role: lookup by id, a filtered, paged
 * and ordered search delegated to the account repository, and conversion of results into a
 * DataTable. Each lookup logs its own method name through TraceInformation and returns AccountDT
 * objects rather than domain accounts.
 */
namespace ProfileToHierarchy.ServiceLayer.Impl
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Security.Permissions;
    using ProfileToHierarchy.ServiceLayer.DataTransfer;
    using ProfileToHierarchy.ServiceLayer.Interfaces;
    using Vip.DomainModel.IRepositores;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities;

    public class AccountServicesImpl : BaseServiceLayer, IAccountServices
    {
        private readonly IAccountRepository m_accountRep;
        
        public AccountServicesImpl(IAccountRepository a_accountRep)
        {
            m_accountRep = a_accountRep;
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public AccountDT GetAccountById(int a_id)
        {
            TraceInformation();
            // A missing id raises SearchError and returns null instead of throwing.
            var account = DataContext.Current().GetById<Vip.DomainModel.Account.Account>(a_id);
            if (account == null)
            {
                Vip.DomainModel.Events.DomainEvents.SearchError.Raise();
                return null;
            }

            return new AccountDT(account);
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public IEnumerable<AccountDT> GetAccountByParameters(string a_firstName, string a_lastName, string a_primaryId, string a_secondaryId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount)
        {
            TraceInformation();
            // The repository sets a_totalCount, and ToList converts every returned account inside
            // this call.
            return m_accountRep.FindByParameters(
                a_firstName, a_lastName, a_primaryId, a_secondaryId, a_filterByApps, a_accountId, a_start,
                a_records, a_strOrderBy, a_bAscending, out a_totalCount).Select(x => new AccountDT(x)).ToList();
        }

        [PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
        public DataTable GetDataTableAccount(IEnumerable<AccountDT> a_accountCollection)
        {
            // The table's columns come from whatever DataTableConverter builds for AccountDT.
            return DataTableConverter.DataTableConverter.ConvertToDataTable(a_accountCollection);
        }
    }
}
