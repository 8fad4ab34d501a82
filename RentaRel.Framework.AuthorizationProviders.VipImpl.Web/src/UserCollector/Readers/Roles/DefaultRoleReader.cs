/*
 * Grants a role only on an exact, case-sensitive match in the given role list; a null list means
 * no roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.AuthorizationProviders.VipImpl.Web.UserCollector.Readers.Roles
{
    [Serializable]
    public class DefaultRoleReader : IRoleReader
    {
        public bool IsInRole(string a_role, IEnumerable<string> a_roleValues)
        {
            return a_roleValues != null && a_roleValues.Contains(a_role);
        }
    }
}
