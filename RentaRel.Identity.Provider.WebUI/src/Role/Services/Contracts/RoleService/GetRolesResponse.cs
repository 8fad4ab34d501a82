/*
 * Builds a flat list of active roles, with no repeated ids, for a roles response. The constructor
 * first keeps only active roles. It then adds non-group roles directly and expands each group role
 * into the roles it contains, checking ids against the list built so far. The result replaces
 * Roles, and group roles themselves never appear in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Role.Services.Contracts.RoleService
{
    [DataContract]
    public class GetRolesResponse
    {
        public GetRolesResponse(IEnumerable<ServiceLayer.RoleDT> a_roles)
        {
            // Inactive roles and inactive groups are dropped here, before expansion; a null
            // sequence throws.
            Roles = a_roles.Where(o => o.IsActive).ToList();

            var groupedRolesList = new List<ServiceLayer.RoleDT>();

            foreach (ServiceLayer.RoleDT roleDT in Roles)
            {
                // A non-group role is added as it is, while a group is replaced by its member
                // roles.
                if (roleDT.Type != Convert.ToChar(Vip.DomainModel.Role.ROLE_TYPE.GROUP))
                {
                    if (!isRoleInList(roleDT, groupedRolesList))
                    {
                        groupedRolesList.Add(roleDT);
                    }
                }
                else
                {
                    if (roleDT.Roles != null)
                    {
                        foreach (Vip.DomainModel.Role.Group2Role group2Role in roleDT.Roles)
                        {
                            // Members are wrapped in new RoleDT objects and deduplicated by id, so
                            // a role reached both directly and through a group appears once. For
                            // example, role A plus group G containing A and B yields A, B.
                            if (!isRoleInList(new ServiceLayer.RoleDT(group2Role.Role), groupedRolesList) && roleDT.IsActive)
                            {
                                groupedRolesList.Add(new ServiceLayer.RoleDT(group2Role.Role));
                            }
                        }
                    }
                }
            }

            Roles = groupedRolesList;
        }

        /// <summary>
        /// Linear scan by id that returns true when at least one entry matches, so building the
        /// whole list is quadratic in the number of roles.
        /// </summary>
        private bool isRoleInList(ServiceLayer.RoleDT a_role, List<ServiceLayer.RoleDT> a_roles)
        {
            int count = 0;
            foreach (ServiceLayer.RoleDT roleDT in a_roles)
            {
                if (roleDT.Id == a_role.Id)
                    count++;
            }
            if (count == 0)
                return false;
            else
                return true;
        }

        [DataMember]
        public List<ServiceLayer.RoleDT> Roles { get; set; }
    }
}
