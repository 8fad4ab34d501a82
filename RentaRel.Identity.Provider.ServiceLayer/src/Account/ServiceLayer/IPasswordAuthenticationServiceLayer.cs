using System;
using Account.ServiceLayer.DataTransfer;

namespace Account.ServiceLayer
{
/// <summary>
/// Contract for password checks and changes on person accounts.
/// </summary>
public interface IPasswordAuthenticationServiceLayer
{
/// <summary>
/// Zmienia hasło do konta
/// </summary>
/// <param name="a_loginName"></param>
/// <param name="a_oldPassword"></param>
/// <param name="a_newPassword"></param>
void ChangePasswordByLogin(string a_loginName, string a_oldPassword, string a_newPassword);

/// <summary>
/// Zmienia hasło do konta
/// </summary>
/// <param name="a_accountId"></param>
/// <param name="a_oldPassword"></param>
/// <param name="a_newPassword"></param>
void ChangePasswordById(int a_accountId, string a_oldPassword, string a_newPassword);

/// <summary>
/// Can return null when the account has no stored password data; callers check for this.
/// </summary>
PasswordCredentialsDT GetPasswordInfo(int a_userID);

/// <summary>
/// userId is set by the implementation and is nullable, so an account id may be absent.
/// </summary>
AuthenticationResult Authenticate(string a_login, string a_password, out int? userId);

/// <summary>
/// Dodaje autentykację do użytkownika
/// </summary>
/// <param name="a_userID"></param>
/// <param name="a_password"></param>
/// <param name="a_expirationDate"></param>
void AddPasswordAuthentication(int a_userID, string a_password, DateTime a_expirationDate);

/// <summary>
/// Removes authentication for the user.
/// </summary>
/// <param name="a_userID">Unique user identifier</param>
void RemovePasswordAuthentication(int a_userID);

/// <summary>
/// Zmienia hasło do konta
/// </summary>
/// <param name="a_loginName">Login użytkownika</param>
/// <param name="a_oldPassword">stare hasło</param>
/// <param name="a_newPassword">nowe hasło</param>
/// <param name="a_expirationDate"></param>
void ChangePasswordByLogin_WCF(string a_loginName, string a_oldPassword, string a_newPassword, DateTime? a_expirationDate);
}
}
