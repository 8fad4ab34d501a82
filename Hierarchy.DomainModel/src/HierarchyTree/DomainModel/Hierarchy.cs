using System;
using System.Collections.Generic;

namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Hierarchy base class
	/// </summary>
	/// <typeparam name="T">Type of children hierarchy contains</typeparam>
	public abstract class Hierarchy<T>
		where T : HierarchyElement<T>
	{
		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		public virtual int Id { get; protected set; }
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public virtual string Name { get; protected set; }
		/// <summary>
		/// Gets or sets the roots.
		/// </summary>
		/// <value>The roots.</value>
		public virtual IList<Relation<T>> Roots { get; protected set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Hierarchy&lt;T&gt;"/> class.
		/// </summary>
		protected Hierarchy()
		{
			// Roots always starts as an empty list, so callers can add to it without a null check;
			// both constructors go through here.
			Roots = new List<Relation<T>>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Hierarchy&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="a_name">Name of hierarchy.</param>
		protected Hierarchy(string a_name) : this()
		{
			// The name is not validated; it may be null or empty.
			Name = a_name;
		}
	}
}
