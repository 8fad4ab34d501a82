/*
 * Reuses the ChangePasswordResponse shape, Success and ErrorMessages, for password resets.
 */
namespace Account.Services.Contracts.AuthenticateService
{
    public class ResetPasswordResponse : ChangePasswordResponse
    {
    }
}
