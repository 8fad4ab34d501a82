/*
 * Maps user ids to names through a version server role provider that is created only on first use.
 */
using System;
using RentaRel.VersionServer.Integration;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core._VSDependent
{
    public class VersionServerUserIdMapper : IUserIdMapper
    {
        private readonly Lazy<IVersionServerUserRoleProvider> _provider;

        public VersionServerUserIdMapper(Func<IVersionServerUserRoleProvider> provider)
        {
            // Lazy in its default mode runs the factory at most once, thread-safely.
            _provider = new Lazy<IVersionServerUserRoleProvider>(provider);
        }

        public string GetUserName(string id)
        {
            return _provider.Value.GetUserName(id);
        }
    }
}
