/*
 * Unit in the hierarchy with identifiers, address, type and activation and publishing flags, none
 * settable from outside; Profile2Unit lists the profile links pointing at it and stays null after
 * the parameterless constructor.
 */
using System.Collections.Generic;
using Vip.DomainModel.Hierarchy;

namespace Vip.DomainModel.ProfileToUnit
{
    public class Unit
    {
        public virtual int Id { get; protected set; }
        public virtual bool Active { get; protected set; }
        public virtual Address Address { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual string PrimaryId { get; protected set; }
        public virtual string SecondaryId { get; protected set; }
        public virtual bool Published { get; protected set; }
        public virtual UnitType UnitType { get; protected set; }
        public virtual IList<Profile2Unit> Profile2Unit { get; protected set; }

        public Unit()
        { }
    }
}
