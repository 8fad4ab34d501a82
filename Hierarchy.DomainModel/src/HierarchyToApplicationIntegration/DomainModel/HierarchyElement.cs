/*
 * Self-referencing generic base for tree elements: each element keeps relation lists to
 * subordinates and superiors, and subclasses supply DisplayName.
 */
namespace HierarchyToApplicationIntegration.DomainModel
{
	using System.Collections.Generic;

	/// <summary>
	/// Hierarchy element
	/// </summary>
	/// <typeparam name="T"></typeparam>
    public abstract class HierarchyElement<T> : BaseDomainObject where T : HierarchyElement<T>
	{
        public abstract string DisplayName { get;}
		public virtual IList<Relation<T>> Subordinates { get; protected set; }
		public virtual IList<Relation<T>> Superiors { get; protected set; }

		/// <summary>
		/// Both lists start empty, so relations can be added at once.
		/// </summary>
		protected HierarchyElement()
		{
            Subordinates = new List<Relation<T>>();
            Superiors = new List<Relation<T>>();
		}
	}
}
