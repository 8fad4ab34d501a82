/*
 * Checks a role name against a sequence of role values, with the same signature as
 * IRoleReader.IsInRole.
 */
using System.Collections.Generic;
using RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Roles;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.RoleService
{
    public interface IRoleService
    {
        bool IsInRole(string role, IEnumerable<string> roleValues);
    }
}
