/*
 * Tree-view unit with primary id, name and unique id; the setters are protected, so outside code
 * can supply only the name, through the constructor.
 */
using System;

namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Unit item used in hierarchy
	/// </summary>
	public class Unit : HierarchyElement<Unit>
	{
        public virtual string PrimaryId { get; protected set; }
        public virtual string Name { get; protected set; }
        public virtual Guid UniqueId { get; protected set; }
            
        public Unit()
        {}

        public Unit(string a_name)
        {
            Name = a_name;
        }
    }
}
