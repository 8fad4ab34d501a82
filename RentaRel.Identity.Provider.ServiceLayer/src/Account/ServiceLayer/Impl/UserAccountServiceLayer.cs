using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.ServiceModel.Syndication;
using Account.ServiceLayer.Utils;
using DataTableConverter;
using History.DomainModel;
using History.ServiceLayer.Versions;
using Vip.DomainModel.Account;
using Vip.DomainModel.Account.Versions;
using Vip.DomainModel.Events;
using Vip.DomainModel.IRepositores;
using System.Data;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities;

namespace Account.ServiceLayer.Impl
{
/// <summary>
/// Account service over two repositories; single-account writes go through UserAccountUpdater,
/// while create, remove and version import open their own transactions.
/// </summary>
public class UserAccountServiceLayer : BaseServiceLayer, IUserAccountServiceLayer, IVersionProvider
{
private readonly IAccountRepository m_repository;
private readonly IUserAccountRepository m_accRepository;
private readonly UserAccountUpdater m_accUpdationgTool;

/// <summary>
/// Resolved from the container on every access rather than held in a field.
/// </summary>
private static IPasswordAuthenticationServiceLayer PasswordAuthenticationServiceLayer
{
get { return ObjectBuilder.GetInstance<IPasswordAuthenticationServiceLayer>(); }
}

public UserAccountServiceLayer(IUserAccountRepository a_accountRepository, IAccountRepository a_repository)
{
m_repository = a_repository;
m_accRepository = a_accountRepository;
m_accUpdationgTool = new UserAccountUpdater(a_accountRepository);
}

#region IUserAccountServiceLayer Members

/// <summary>
/// Metoda odpowiedzialna za aktywowanie konta.
/// </summary>
/// <param name="a_accountId">Id konta użytkownika.</param>
public void ActivateAccount(int a_accountId)
{
// Looks the account up by id only; the name argument is passed as null.
Action<UserAccount> action = account => account.Activate();
m_accUpdationgTool.CustomUpdate(a_accountId, null, action);
}

/// <summary>
/// Aktualizuje date ostatniego logowania uzytkownika
/// </summary>
/// <param name="a_accountName"></param>
/// <param name="a_loggingDate"></param>
/// <param name="a_isSuccessful"></param>
public void UpdateLoggingDate(string a_accountName, DateTime a_loggingDate, bool a_isSuccessful)
{
// A successful login and a failed one are stored in different date fields, so the flag decides
// which field changes.
if (a_isSuccessful)
{
// Looks the account up by name, with null for the id.
m_accUpdationgTool.CustomUpdate(null, a_accountName, account => account.UpdateUserSuccessLoggingDate(a_loggingDate));
}
else
{
m_accUpdationgTool.CustomUpdate(null, a_accountName, account => account.UpdateUserFailureLoggingDate(a_loggingDate));
}
}

/// <summary>
/// Aktualizacja daty logowania, poprzez plain sql.
/// </summary>
/// <param name="a_userId"></param>
/// <param name="a_loggingDate"></param>
/// <param name="a_isSuccessful"></param>
public void UpdateLoggingDatePlainSQL(int a_userId, DateTime a_loggingDate, bool a_isSuccessful)
{
m_accUpdationgTool.UpdateLoginDateByPlainSQL(a_userId, a_loggingDate, a_isSuccessful);
}

/// <summary>
/// Metoda odpowiedzialna za tworzenie nowego konta użytkownika.
/// </summary>
/// <param name="a_name">Nazwa użytkownika.</param>
/// <param name="a_surname">Nazwisko użytkownika.</param>
/// <param name="a_firstName">Imię użytkownika.</param>
/// <param name="a_primaryId">PESEL użytkownika.</param>
/// <param name="a_secondaryId">Nr dowodu osobistego.</param>
/// <param name="a_city">Miasto zamieszkania.</param>
/// <param name="a_zipCode">Kod miejscowości zamieszkania.</param>
/// <param name="a_street">Ulica zamieszkania.</param>
/// <param name="a_streetNo">Numer domu.</param>
/// <param name="a_phoneNumber">Numer telefonu.</param>
/// <param name="a_email">Email.</param>
/// <returns>Zwraca obiekt zawierający dane o nowym użytkowniku.</returns>
public UserAccountDT CreateNewAccount(string a_name, string a_surname, string a_firstName, string a_primaryId, string a_secondaryId, string a_city,
string a_zipCode, string a_street, string a_streetNo, string a_phoneNumber, string a_email)
{
TraceInfoHelper.TraceInformation();

// Passing -1 as the id means any existing account with the same name, primary id or secondary id
// counts as a duplicate.
if (!CheckUniqueFieldsWithoutDuplicates(-1, a_name, a_primaryId, a_secondaryId))
{
// A duplicate returns null after the matching domain event has been raised, not an exception.
return null;
}

using (ITransaction tr = DataContext.Current().BeginTransaction())
{
var account = new UserAccount();
account.UpdateUserInfo(a_name, a_firstName, a_surname, a_primaryId, a_secondaryId);
account.UpdateAddress(a_city, a_zipCode, a_street, a_streetNo, a_phoneNumber, a_email);
// Insert must come first so that account.Id exists before the password data is looked up by it.
DataContext.Current().Insert(account);

// moze byc haslo przekazane z zewnatrz, bez uzycia PasswordAuthenticationServiceLayer, wiec
// warto sprawdzic czy sa jakies informacji
var info = PasswordAuthenticationServiceLayer.GetPasswordInfo(account.Id);
// A password may have been stored without PasswordAuthenticationServiceLayer, so the expiry date
// is copied only when password info exists.
if (info != null)
{
account.UpdateUserPasswordExpireDate(info.ExpirationDate);
}

DomainEvents.ActionSuccess.Raise();
tr.Commit();
return new UserAccountDT(account);
}
}

/// <summary>
/// Metoda odpowiedzialna za deaktywowanie konta.
/// </summary>
/// <param name="a_accountId">Id konta użytkownika.</param>
public void DeactivateAccount(int a_accountId)
{
Action<UserAccount> action = account => account.Deactivate();
m_accUpdationgTool.CustomUpdate(a_accountId, null, action);
}

/// <summary>
/// Metoda odpowiedzialna za wyszukiwanie kont użytkowników.
/// </summary>
/// <param name="a_name">Nazwa użytkownika.</param>
/// <param name="a_surname">Nazwisko użytkownika.</param>
/// <param name="a_firstName">Imię użytkownika.</param>
/// <param name="a_primaryId">PESEL użytkownika.</param>
/// <param name="a_secondaryId">Nr dowodu osobistego.</param>
/// <param name="a_city">Miasto zamieszkania.</param>
/// <param name="a_zipCode">Kod miejscowości zamieszkania.</param>
/// <param name="a_street">Ulica zamieszkania.</param>
/// <param name="a_streetNo">Numer domu.</param>
/// <returns>Zwraca listę kont użytkowników, którzy spełniają podane kryteria.</returns>
public IList<UserAccountDT> FindAccounts(string a_name, string a_surname, string a_firstName, string a_primaryId,
string a_secondaryId, string a_city, string a_zipCode, string a_street, string a_streetNo)
{
// The total count from the repository is thrown away; this overload passes no paging, ordering or
// application filter.
int allItemCount;
var result = m_accRepository.FindUserAccountsByParameters(a_name, a_surname, a_firstName, a_primaryId, a_secondaryId, a_city,
a_zipCode, a_street, a_streetNo, null, null, null, null, null, null, out allItemCount);
return result.Select(a_o => new UserAccountDT(a_o)).ToList();
}

/// <summary>
/// Metoda odpowiedzialna za wyszukiwanie kont użytkowników.
/// </summary>
/// <param name="a_name">Nazwa użytkownika.</param>
/// <param name="a_surname">Nazwisko użytkownika.</param>
/// <param name="a_firstName">Imię użytkownika.</param>
/// <param name="a_primaryId">PESEL użytkownika.</param>
/// <param name="a_secondaryId">Nr dowodu osobistego.</param>
/// <param name="a_city">Miasto zamieszkania.</param>
/// <param name="a_zipCode">Kod miejscowości zamieszkania.</param>
/// <param name="a_street">Ulica zamieszkania.</param>
/// <param name="a_streetNo">Numer domu.</param>
/// <returns>Zwraca listę kont użytkowników, którzy spełniają podane kryteria.</returns>
public IEnumerable<UserAccountDT> FindAccounts(string a_name, string a_surname, string a_firstName, string a_primaryId,
string a_secondaryId, string a_city, string a_zipCode, string a_street, string a_streetNo, int[] a_applications,
int? a_accountId, int? a_start, int? a_records, string a_strOrderBy, bool? a_bAscending, out int a_allItemCount)
{
var result = m_accRepository.FindUserAccountsByParameters(a_name, a_surname , a_firstName, a_primaryId, a_secondaryId, a_city,
a_zipCode, a_street, a_streetNo, a_applications, a_accountId, a_start, a_records, a_strOrderBy, a_bAscending, out a_allItemCount);
var ret = result.Select(a_o => new UserAccountDT(a_o)).ToList();

// A search that matches nothing raises NoDataError but still returns an empty list.
if (a_allItemCount == 0)
{
DomainEvents.NoDataError.Raise();
}

return ret;
}

/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_userID">Id użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
public UserAccountDT GetAccountById(int a_userID)
{
TraceInfoHelper.TraceInformation();

var account = DataContext.Current().GetById<UserAccount>(a_userID);
// Unlike GetAccountByNameWithoutLoggingInfo, this result carries the password info.
return account == null
? null
: new UserAccountDT(account, PasswordAuthenticationServiceLayer.GetPasswordInfo(account.Id));
}

/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_accountName">Nazwa konta użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
public UserAccountDT GetAccountByName(string a_accountName)
{
var account = m_accRepository.GetByName(a_accountName);
return account == null
? null
: new UserAccountDT(account, PasswordAuthenticationServiceLayer.GetPasswordInfo(account.Id));
}

/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_accountName">Nazwa konta użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
public UserAccountDT GetAccountByNameWithoutLoggingInfo(string a_accountName)
{
var account = m_accRepository.GetByName(a_accountName);
// Skips the password lookup and returns the account data only.
return account == null ? null : new UserAccountDT(account);
}

/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_userIdent">PESEL użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
public UserAccountDT GetAccountByPrimaryId(string a_userIdent)
{
var account = m_accRepository.GetByPrimaryId(a_userIdent);
return account == null
? null
: new UserAccountDT(account, PasswordAuthenticationServiceLayer.GetPasswordInfo(account.Id));
}

/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_secondaryId">Id dodatkowy użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
public UserAccountDT GetAccountBySecondaryId(string a_secondaryId)
{
var account = m_accRepository.GetBySecondaryId(a_secondaryId);
return account == null
? null
: new UserAccountDT(account, PasswordAuthenticationServiceLayer.GetPasswordInfo(account.Id));
}

/// <summary>
/// Metoda odpowiedzialna za aktualizację konta.
/// </summary>
/// <param name="a_userID">Id użytkownika.</param>
/// <param name="a_name">Nazwa użytkownika.</param>
/// <param name="a_surname">Nazwisko użytkowanika.</param>
/// <param name="a_firstName">Imię użytkownika.</param>
/// <param name="a_primaryId">PESEL użytkownika.</param>
/// <param name="a_secondaryId">Nr dowodu osobistego.</param>
/// <param name="a_city">Miasto zamieszkania.</param>
/// <param name="a_zipCode">Kod miejscowości zamieszkania.</param>
/// <param name="a_street">Ulica zamieszkania.</param>
/// <param name="a_streetNo">Numer domu.</param>
/// <param name="a_phoneNumber">Numer telefonu.</param>
/// <param name="a_email">Email.</param>
/// <returns></returns>
public UserAccountDT UpdateAccount(int a_userID, string a_name, string a_surname, string a_firstName, string a_primaryId,
string a_secondaryId, string a_city, string a_zipCode, string a_street, string a_streetNo, string a_phoneNumber, string a_email)
{
TraceInfoHelper.TraceInformation();

// The account's own id is passed, so an account matching its own unchanged name or ids is not
// treated as a duplicate.
if (!CheckUniqueFieldsWithoutDuplicates(a_userID, a_name, a_primaryId, a_secondaryId))
{
return null;
}

Action<UserAccount> action = account =>
{
account.UpdateUserInfo(a_name, a_firstName, a_surname, a_primaryId, a_secondaryId);
account.UpdateAddress(a_city, a_zipCode, a_street, a_streetNo, a_phoneNumber, a_email);

// The password expiry date is refreshed on every update.
var info = PasswordAuthenticationServiceLayer.GetPasswordInfo(account.Id);
if (info != null)
{
account.UpdateUserPasswordExpireDate(info.ExpirationDate);
}
};

return m_accUpdationgTool.CustomUpdate(a_userID, null, action);
}

/// <summary>
/// Metoda odpowiedzialna za zamieniane obiektów typu UserAccountDT na tablicę obiektów typu DataTable.
/// </summary>
/// <param name="a_accounts">Lista obiektów typu UserAccountDT.</param>
/// <returns>Zwraca tablicę obiektów typu DataTable.</returns>
[PrincipalPermission(SecurityAction.Demand, Role = "VIP_USER_EDT")]
public System.Data.DataTable GetDataTablefromList(IEnumerable<UserAccountDT> a_accounts)
{
return DataTableConverter.DataTableConverter.ConvertToDataTable(a_accounts);
}

/// <summary>
/// Metoda odpowiedzialna za usuwanie konta użytkownika.
/// </summary>
/// <param name="a_accountId">Id konta użytkownika.</param>
public void RmoveUserAccount(int a_accountId)
{
// An account that does not exist raises RemoveAccountError and changes nothing.
if (GetAccountById(a_accountId) != null)
{
// ContinueTransaction lets the deactivate, overwrite and removed-flag steps below commit together.
using (ITransaction tr = DataContext.Current().ContinueTransaction())
{
DeactivateAccount(a_accountId);

// Replaces the name and primary id with timestamps and blanks the other fields, so later
// uniqueness checks will not match the old values.
UpdateAccount(a_accountId, "Removed " + DateTime.UtcNow, string.Empty, string.Empty, DateTime.UtcNow.ToString(), string.Empty,
string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

SetRemovedAccount(a_accountId);
tr.Commit();
}

// Reloads the account after the commit and reports success only when IsRemoved is now set or the
// account can no longer be found.
var loaded = GetAccountById(a_accountId);
if (loaded != null && loaded.IsRemoved == false)
{
DomainEvents.RemoveAccountError.Raise();
return;
}

DomainEvents.RemoveAccountSuccess.Raise();
return;
}

DomainEvents.RemoveAccountError.Raise();
}

#endregion

#region IVersionProvider Members

public IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime)
{
var items = new List<SyndicationItem>();

using (DataContext.Current().ContinueTransaction())
{
// Maps each changed account id to its operation, and changes[dt.Id] reads from that map.
var changes = GetModifiedIds(VersionService.GetModifiedObjects<AccountVersion>(a_dateTime));

foreach (UserAccountDT dt in DataContext.Current().GetByIds<UserAccount>(changes.Keys).Select(a_unit => new UserAccountDT(a_unit)))
{
var item = GetSyndicationItem(changes[dt.Id], typeof(UserAccount), dt);
items.Add(item);
}

return items;
}
}

public IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation)
{
// Reads the account data from the feed content and applies the operation to the local store.
return SaveVersion(a_content.ReadContent<UserAccountDT>(), a_operation);
}

private static IEnumerable<SyndicationItem> SaveVersion(UserAccountDT a_userAccountDt, Operation a_operation)
{
var result = new List<SyndicationItem>();

// Ids must already have been assigned by the sending side, because the import keeps the incoming
// id.
if (a_userAccountDt.Id <= 0)
{
throw new ArgumentException("Wersja obiektu powinna być wcześniej zapisana");
}

switch (a_operation)
{
case Operation.Created:
case Operation.Modified:
using (ITransaction tr = DataContext.Current().ContinueTransaction())
{
// When the id is not found locally, a new account is created with that same id and inserted
// instead of submitted.
var save = false;
var dbDT = DataContext.Current().GetById<UserAccount>(a_userAccountDt.Id);
if (dbDT == null)
{
dbDT = new UserAccount();
save = true;
}

// zapisuje
dbDT.SetImportedValues(a_userAccountDt.Id, a_userAccountDt.PrimaryId, a_userAccountDt.SecondaryId, a_userAccountDt.FirstName,
a_userAccountDt.Name, a_userAccountDt.Surname, a_userAccountDt.Email, a_userAccountDt.IsActive, a_userAccountDt.IsRemoved, a_userAccountDt.PhoneNumber, a_userAccountDt.Street,
a_userAccountDt.StreetNo, a_userAccountDt.ZipCode, a_userAccountDt.City);

// result is never filled, so only the save flag decides this branch.
if (save && result.Count() == 0)
{
DataContext.Current().Insert(dbDT);
}
else
{
DataContext.Current().SubmitChanges();
}

tr.Commit();
}
break;
// Deletes the row outright, without the soft removal RmoveUserAccount performs; a missing id is
// ignored.
case Operation.Deleted:
var toDelete = DataContext.Current().GetById<UserAccount>(a_userAccountDt.Id);
if (toDelete != null)
{
DataContext.Current().Delete(toDelete);
}

// Any other operation falls through and does nothing; the returned list is always empty.
break;
}

return result;
}

#endregion IVersionProvider Members

#region Private methods

/// <summary>
/// Returns false on the first clash in the order name, primary id, secondary id, raising only that
/// clash's event.
/// </summary>
private bool CheckUniqueFieldsWithoutDuplicates(int a_userId, string a_name, string a_primaryId, string a_secondaryId)
{
// The name is checked through m_repository, while the other ids use this class's own lookups.
var accountDt = m_repository.GetByName(a_name);
if (accountDt != null && accountDt.Id != a_userId)
{
DomainEvents.AccountNameDuplicate.Raise();
return false;
}

var userAccountDt = GetAccountByPrimaryId(a_primaryId);
if (userAccountDt != null && userAccountDt.Id != a_userId)
{
DomainEvents.PrimaryIdDuplicate.Raise();
return false;
}

// An empty secondary id is never checked, so many accounts may leave it blank.
if (string.IsNullOrEmpty(a_secondaryId) == false)
{
var accountBySecondaryDt = GetAccountBySecondaryId(a_secondaryId);
if (accountBySecondaryDt != null && accountBySecondaryDt.Id != a_userId)
{
DomainEvents.SecondaryIdDuplicate.Raise();
return false;
}
}

return true;
}

private void SetRemovedAccount(int a_accountId)
{
Action<UserAccount> action = account => account.SetRemoved();
m_accUpdationgTool.CustomUpdate(a_accountId, null, action);
}

#endregion
}
}
