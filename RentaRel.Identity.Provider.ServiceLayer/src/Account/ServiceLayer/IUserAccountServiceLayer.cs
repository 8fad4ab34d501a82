using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel.Syndication;
using History.DomainModel;
using History.ServiceLayer.Versions;

namespace Account.ServiceLayer
{
/// <summary>
/// Account service contract; it also takes part in version syncing through IVersionProvider.
/// </summary>
public interface IUserAccountServiceLayer : IVersionProvider
{
/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_userId">Id użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
UserAccountDT GetAccountById(int a_userId);

/// <summary>
/// Metoda odpowiedzialna za pobranie informacji o koncie użytkownika.
/// </summary>
/// <param name="a_primaryId">PESEL użytkownika.</param>
/// <returns>Zwraca obiekt zawierający informację o użytkowniku.</returns>
UserAccountDT GetAccountByPrimaryId(string a_primaryId);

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
IList<UserAccountDT> FindAccounts(string a_name, string a_surname, string a_firstName, string a_primaryId, string a_secondaryId,
string a_city, string a_zipCode, string a_street, string a_streetNo);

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
IEnumerable<UserAccountDT> FindAccounts(string a_name, string a_surname, string a_firstName, string a_primaryId, string a_secondaryId,
string a_city, string a_zipCode, string a_street, string a_streetNo, int[] a_applications, int? a_accountId, int? a_start, int? a_records,
string a_strOrderBy, bool? a_bAscending, out int a_allItemCount);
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
UserAccountDT CreateNewAccount(string a_name, string a_surname, string a_firstName, string a_primaryId, string a_secondaryId,
string a_city, string a_zipCode, string a_street, string a_streetNo, string a_phoneNumber, string a_email);

/// <summary>
/// Returns null when the name, primary id or secondary id is already used by another account.
/// </summary>
UserAccountDT UpdateAccount(int a_userId, string a_name, string a_surname, string a_firstName, string a_primaryId,
string a_secondaryId, string a_city, string a_zipCode, string a_street, string a_streetNo, string a_phoneNumber, string a_email);
/// <summary>
/// Metoda odpowiedzialna za deaktywowanie konta.
/// </summary>
/// <param name="a_accountId">Id konta użytkownika.</param>
void DeactivateAccount(int a_accountId);

/// <summary>
/// Metoda odpowiedzialna za aktywowanie konta.
/// </summary>
/// <param name="a_accountId">Id konta użytkownika.</param>
void ActivateAccount(int a_accountId);

/// <summary>
/// Aktualizuje date ostatniego logowania uzytkownika
/// </summary>
/// <param name="a_accountName"></param>
/// <param name="a_loggingDate"></param>
/// <param name="a_isSuccessful"></param>
void UpdateLoggingDate(string a_accountName, DateTime a_loggingDate, bool a_isSuccessful);

/// <summary>
/// Aktualizuje date ostatniego logowania uzytkownika za pomoca plain sql
/// </summary>
/// <param name="a_userId"></param>
/// <param name="a_loggingDate"></param>
/// <param name="a_isSuccessful"></param>
void UpdateLoggingDatePlainSQL(int a_userId, DateTime a_loggingDate, bool a_isSuccessful);

/// <summary>
/// The returned data includes password info; null when no account has that name.
/// </summary>
UserAccountDT GetAccountByName(string a_accountName);

/// <summary>
/// Same lookup as GetAccountByName but without the password info.
/// </summary>
UserAccountDT GetAccountByNameWithoutLoggingInfo(string a_accountName);

/// <summary>
/// Returns the account holding this secondary id, or null.
/// </summary>
UserAccountDT GetAccountBySecondaryId(string a_secondaryId);

/// <summary>
/// Metoda odpowiedzialna za zamieniane obiektów typu UserAccountDT na tablicę obiektów typu DataTable.
/// </summary>
/// <param name="a_accounts">Lista obiektów typu UserAccountDT.</param>
/// <returns>Zwraca tablicę obiektów typu DataTable.</returns>
DataTable GetDataTablefromList(IEnumerable<UserAccountDT> a_accounts);

/// <summary>
/// Metoda odpowiedzialna za usuwanie konta użytkownika.
/// </summary>
/// <param name="a_accountId">Id konta użytkownika.</param>
void RmoveUserAccount(int a_accountId);
/// <summary>
/// Returns a feed item for each account changed since the given moment.
/// </summary>
IEnumerable<SyndicationItem> GetModifiedObjects(DateTime a_dateTime);
/// <summary>
/// Applies an incoming account version; the incoming id must be greater than zero.
/// </summary>
IEnumerable<SyndicationItem> ProcessVersion(XmlSyndicationContent a_content, Operation a_operation);
/// <summary>
/// Builds one feed item for a changed object together with its operation.
/// </summary>
SyndicationItem GetSyndicationItem(Operation a_operation, Type a_type, object a_modifiedVersion);

}
}
