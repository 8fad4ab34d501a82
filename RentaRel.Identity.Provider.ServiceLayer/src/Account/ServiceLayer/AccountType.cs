/*
 * Kinds of account: common user, application, and an All value.
 */
namespace Account.ServiceLayer
{
public enum AccountType
{
CommonUser = 0,
Application = 1,
All = 2
}
}
