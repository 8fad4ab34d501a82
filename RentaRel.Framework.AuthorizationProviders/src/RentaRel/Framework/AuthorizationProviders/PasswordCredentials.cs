/*
 * IUserCredentials holding a password that is set only in the constructor.
 */
namespace RentaRel.Framework.AuthorizationProviders
{
  public class PasswordCredentials : IUserCredentials
  {

    public PasswordCredentials(string a_password)
    {
      Password = a_password;
    }

    public string Password { get; private set; }

  }
}
