/*
 * Non-abstract generic link from a master element to a slave element inside one hierarchy; its
 * three references are set only by the constructor or subclasses.
 */
namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// Relation item
	/// </summary>
	/// <typeparam name="T"></typeparam>
    public class Relation<T> : BaseDomainObject where T : HierarchyElement<T>
	{
		public virtual Hierarchy<T> Hierarchy { get; protected set; }
		public virtual T Master { get; protected set; }
		public virtual T Slave { get; protected set; }

		protected Relation() { }

		public Relation(Hierarchy<T> a_hierarchy, T a_master, T a_slave)
		{
			this.Hierarchy = a_hierarchy;
			this.Master = a_master;
			this.Slave = a_slave;
		}
    }
}
