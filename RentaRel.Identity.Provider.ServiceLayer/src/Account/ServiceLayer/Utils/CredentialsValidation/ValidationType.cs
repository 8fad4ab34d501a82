/*
 * Selects a credential check: user name, password, or common password.
 */
namespace Account.ServiceLayer.Utils.CredentialsValidation
{
public enum ValidationType
{
Username = 0,
Password = 1,
CommonPassword = 2
}
}
