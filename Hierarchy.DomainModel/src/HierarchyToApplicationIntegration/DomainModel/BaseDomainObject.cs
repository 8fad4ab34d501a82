namespace HierarchyToApplicationIntegration.DomainModel
{
	/// <summary>
	/// Base object for domain model classes
	/// </summary>
	public abstract class BaseDomainObject
	{
		/// <summary>
		/// Protected setter, so only the persistence layer or subclasses assign the id.
		/// </summary>
		public virtual int Id { get; protected set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseDomainObject"/> class.
		/// </summary>
		protected BaseDomainObject() { }
	}
}
