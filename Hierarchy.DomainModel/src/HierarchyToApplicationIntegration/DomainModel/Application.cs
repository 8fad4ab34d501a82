/*
 * Models an application linked to at most one unit hierarchy and one person hierarchy. Each link
 * is kept in a protected list, and the public properties expose only its first entry, so each list
 * acts as a single slot. Both constructors create the lists, which the properties need before any
 * get or set.
 */
using System.Collections.Generic;
using System.Linq;

namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// Application item
	/// </summary>
	public class Application : BaseDomainObject
	{
        public virtual bool Active { get; protected set; }
        public virtual string Name { get; protected set; }

        protected virtual IList<Hierarchy<Unit>> UnitHierarchyList { get; set; }
        protected virtual IList<Hierarchy<Person>> PersonHierarchyList { get; set; }

        public virtual Hierarchy<Unit> UnitHierarchy
        {
            get
            {
                // An empty list yields null rather than throwing.
                if (this.UnitHierarchyList.Count > 0)
                {
                    return UnitHierarchyList.First();
                }
                return null;
            }
            set 
            { 
                // Clearing first keeps exactly one entry, so assigning null stores a null entry.
                UnitHierarchyList.Clear();
                UnitHierarchyList.Add(value);
            }
        }

        public virtual Hierarchy<Person> PersonHierarchy
        {
            get
            {
                if (this.PersonHierarchyList.Count > 0)
                {
                    return PersonHierarchyList.First();
                }
                return null;
            }
            set
            {
                PersonHierarchyList.Clear();
                PersonHierarchyList.Add(value);
            }
        }

        public Application()
        {
            PersonHierarchyList = new List<Hierarchy<Person>>();
            UnitHierarchyList = new List<Hierarchy<Unit>>();
        }

        public Application(string a_name) : this()
        {
            Name = a_name;
        }
    }
}
