/*
 * Contract for system accounts: lookup by id, account name or system name, paged search with an
 * out total, create, update, DataTable export, and activation, deactivation, deletion and removal.
 * Because it extends IVersionProvider, implementers must also serve version feeds.
 */
using System.Data;
using System.ServiceModel.Syndication;
using History.ServiceLayer.Versions;
using System.Collections.Generic;

namespace Account.ServiceLayer.Interfaces
{
public interface ISystemAccountServiceLayer : IVersionProvider
{
SystemAccountDT GetAccountById(int a_systemId);

SystemAccountDT GetAccountByName(string a_accountName);

SystemAccountDT GetAccountBySystemName(string a_systemName);

IEnumerable<SystemAccountDT> FindAccounts(string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, int? a_start, int? a_records,
string a_strSortBy, bool? a_bAscending, out int a_allItemCount);

SystemAccountDT CreateNewAccount(string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, string a_contactEmail, string a_contactPhoneNumber);

SystemAccountDT UpdateAccount(int a_systemId, string a_name, string a_systemName, string a_contactFirstName, string a_contactSurname, string a_contactEmail, string a_contactPhoneNumber);

DataTable GetDataTablefromList(IEnumerable<SystemAccountDT> a_accounts);

/// <summary>
/// Unlike the other id parameters, this one is typed object, so callers are not held to an int.
/// </summary>
void DeleteAccount(object a_accountId);

void DeactivateAccount(int a_accountId);

void ActivateAccount(int a_accountId);

void RmoveSystemAccount(int a_accountId);

/// <summary>
/// The _WCF lookups repeat the three plain lookups with the same arguments.
/// </summary>
SystemAccountDT GetAccountById_WCF(int a_systemId);

SystemAccountDT GetAccountByName_WCF(string a_accountName);

SystemAccountDT GetAccountBySystemName_WCF(string a_systemName);
}
}
