/*
 * User-id mapper that returns the given id unchanged as the user name.
 */
namespace RentaRel.archITekt.Sdo.Core.Services
{
    public class PassThroughUserMapper : IUserIdMapper
    {
        public static readonly PassThroughUserMapper Instance = new PassThroughUserMapper();
        public string GetUserName(string id) => id;
    }
}
