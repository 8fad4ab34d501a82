using System;

namespace HierarchyTree.DomainModel
{
	/// <summary>
	/// Relation item containing reference to superior and subordinate element
	/// </summary>
	/// <typeparam name="T">Type of elements master and slave contains</typeparam>
	public abstract class Relation<T>
		where T : HierarchyElement<T>
	{
		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value>The id.</value>
		public virtual int Id { get; protected set; }
		/// <summary>
		/// Gets or sets the hierarchy.
		/// </summary>
		/// <value>The hierarchy.</value>
		public virtual Hierarchy<T> Hierarchy { get; protected set; }
		/// <summary>
		/// Gets or sets the master.
		/// </summary>
		/// <value>The master.</value>
		public virtual T Master { get; protected set; }
		/// <summary>
		/// Gets or sets the slave.
		/// </summary>
		/// <value>The slave.</value>
		public virtual T Slave { get; protected set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="Relation&lt;T&gt;"/> class.
		/// </summary>
		protected Relation() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="Relation&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="a_hierarchy">Hierarchy the relation belongs to.</param>
		/// <param name="a_master">Master element of the relation.</param>
		/// <param name="a_slave">Slave element of the relation.</param>
		public Relation(Hierarchy<T> a_hierarchy, T a_master, T a_slave)
		{
			// The constructor only stores the three references and does not add the relation to
			// either element's Superiors or Subordinates lists; callers must do that.
			this.Hierarchy = a_hierarchy;
            // Master is the superior end of the link.
            this.Master = a_master;
			// Slave is the subordinate end; the same element can be a slave in several
			// hierarchies.
			this.Slave = a_slave;
		}
	}
}
