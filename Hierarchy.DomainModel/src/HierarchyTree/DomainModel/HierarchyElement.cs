using System;
using System.Collections.Generic;

namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Base hierarchy element class
	/// </summary>
	/// <typeparam name="T">Type of parent hierarchy element</typeparam>
	public abstract class HierarchyElement<T>
		where T : HierarchyElement<T>
	{
		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		public virtual int Id { get; protected set; }
		/// <summary>
		/// Gets or sets the subordinates.
		/// </summary>
		/// <value>The subordinates.</value>
		public virtual IList<Relation<T>> Subordinates { get; protected set; }
		/// <summary>
		/// Gets or sets the superiors.
		/// </summary>
		/// <value>The superiors.</value>
		public virtual IList<Relation<T>> Superiors { get; protected set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="HierarchyElement&lt;T&gt;"/> class.
		/// </summary>
		protected HierarchyElement()
		{
			// Both lists start empty, so an element with no relations reports zero superiors and
			// zero subordinates rather than null.
			Subordinates = new List<Relation<T>>();
			// Superiors holds the relations where this element is the slave, and Subordinates
			// those where it is the master.
			Superiors = new List<Relation<T>>();
		}
	}
}
