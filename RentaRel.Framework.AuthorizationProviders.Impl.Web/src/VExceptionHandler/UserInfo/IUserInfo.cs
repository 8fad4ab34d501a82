namespace VExceptionHandler.UserInfo
{
  /// <summary>
  /// Interfejs dostępu do informacji o zalogowanym użytkowniku
  /// </summary>
  public interface IUserInfo
  {
    /// <summary>
    /// Identyfikator konta użytkownika
    /// </summary>
    int AccountId { get; }

    /// <summary>
    /// Nazwa konta użytkownika
    /// </summary>
    string AccountName { get; }

    /// <summary>
    /// Imię użytkownika
    /// </summary>
    string FirstName { get; }

    /// <summary>
    /// Nazwisko użytkownika
    /// </summary>
    string LastName { get; }
  }
}
