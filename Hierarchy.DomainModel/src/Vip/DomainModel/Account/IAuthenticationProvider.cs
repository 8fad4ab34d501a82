/*
 * Declares an authenticator with an id, its Account and an untyped credentials check.
 */
namespace Vip.DomainModel.Account
{
    public interface IAuthenticationProvider
    {
        int Id { get; set; }

        Account Account { get; set; }

        bool Authenticate(object a_credentials);
    }
}
