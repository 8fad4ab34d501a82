/*
 * Declares a single account search filtered by application, name parts, role, an application id
 * array and an account id. It returns AccountDT items with the total through an out parameter.
 */
using System.Collections.Generic;

namespace Role.ServiceLayer.Interfaces
{
    public interface IAccountServices
    {
        #region Find

        IEnumerable<AccountDT> Find(int? a_appId, string a_name, string a_surname, string a_firstName, int? a_roleId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_totalCount);

        #endregion
    }
}
