/*
 * Resolves a user id string to a user name.
 */
namespace RentaRel.archITekt.Sdo.Core.Services;

public interface IUserIdMapper
{
  string GetUserName(string id);
}
