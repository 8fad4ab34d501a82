namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has published
	/// </summary>
	public class HierarchyPublishedEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception to report that a hierarchy has been published.
		/// </summary>
		public HierarchyPublishedEvent(T a_source) : base(a_source) { }
	}
}
