namespace Account.ServiceLayer.Interfaces
{
/// <summary>
/// Contract that keeps earlier passwords so they cannot be used again.
/// </summary>
public interface IPasswordHistoryServiceLayer
{
/// <summary>
/// Zapisuje hasło dla użytkownika w bazie.
/// </summary>
/// <param name="a_accountId"></param>
/// <param name="a_password"></param>
void SavePassword(int a_accountId, string a_password);

/// <summary>
/// Zapisuje hasło dla użytkownika w bazie.
/// </summary>
/// <param name="a_accountId"></param>
/// <param name="a_passwordHash"></param>
void SaveHashedPassword(int a_accountId, string a_passwordHash);

/// <summary>
/// sprawdza czy podane haslo nie bylo juz uzyte
/// </summary>
/// <param name="a_accountId"></param>
/// <param name="a_password"></param>
/// <returns></returns>
bool ValidatePassword(int a_accountId, string a_password);
}
}
