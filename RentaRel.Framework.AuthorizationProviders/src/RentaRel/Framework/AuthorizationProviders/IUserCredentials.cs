namespace RentaRel.Framework.AuthorizationProviders
{
  /// <summary>
  /// Credentials of the signed-in user as a provider keeps them; PasswordCredentials is the
  /// password form.
  /// </summary>
  public interface IUserCredentials
  {
  }
}
