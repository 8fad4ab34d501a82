namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has empty name property
	/// </summary>
	public class HierarchyEmptyNameEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception when a hierarchy name is empty.
		/// </summary>
		public HierarchyEmptyNameEvent(T a_source) : base(a_source) { }
	}
}
