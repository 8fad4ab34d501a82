/*
 * Copies a role's fields into a serializable transfer object. The Group2Role links are passed on
 * as the domain objects themselves, not as transfer objects.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Vip.DomainModel.Role;

namespace Role.ServiceLayer
{
    [DataContract]
    public class RoleDT
    {
        public RoleDT(Vip.DomainModel.Role.Role a_role)
        {
            this.Id = a_role.Id;
            this.Name = a_role.Name;
            this.Symbol = a_role.Symbol;
            this.Description = a_role.Description;
            this.IsActive = a_role.IsActive;
            this.Type = a_role.Type;
            this.Roles = a_role.Roles;
        }

        [DataMember]
        public int Id { get; protected set; }

        [DataMember]
        public string Name { get; protected set; }

        [DataMember]
        public string Symbol { get; protected set; }

        [DataMember]
        public string Description { get; protected set; }

        [DataMember]
        public bool IsActive { get; protected set; }

        [DataMember]
        public char Type { get; protected set; }

        /// <summary>
        /// Has no DataMember, so data contract serialization leaves it out. It holds whatever
        /// sequence the role's Roles property returned.
        /// </summary>
        public virtual IEnumerable<Group2Role> Roles { get; protected set; }
    }
}
