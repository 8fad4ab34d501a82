/*
 * Generic base for a named hierarchy of elements of type T, holding its root relations and linked
 * applications.
 */
using System.Collections.Generic;

namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// Hierarchy base item
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public abstract class Hierarchy<T> : BaseDomainObject where T : HierarchyElement<T>
	{
        public virtual bool Activated { get; protected set; }
		public virtual string Name { get; protected set; }
		public virtual IList<Relation<T>> Roots { get; protected set; }
		public virtual IList<Application> Applications {get; protected set;}

		public Hierarchy() { }

        /// <summary>
        /// Only this constructor creates the Roots list; the parameterless one leaves Roots and
        /// Applications null.
        /// </summary>
        public Hierarchy(string a_name)
        {
            this.Name = a_name;
            Roots = new List<Relation<T>>();
        }
    }
}
