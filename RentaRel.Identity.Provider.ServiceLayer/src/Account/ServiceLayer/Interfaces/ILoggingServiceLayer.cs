using System;

namespace Account.ServiceLayer.Interfaces
{
/// <summary>
/// Contract that records each login attempt.
/// </summary>
public interface ILoggingServiceLayer
{
/// <summary>
/// Rejestruje próbę logowania
/// </summary>
/// <param name="a_Login"></param>
/// <param name="a_LoginDate"></param>
/// <param name="a_IsSuccess"></param>
/// <returns>Ilosc pozostalych prób</returns>
int RegisterLoggingAttempt(string a_Login, DateTime a_LoginDate, bool a_IsSuccess);
}
}
