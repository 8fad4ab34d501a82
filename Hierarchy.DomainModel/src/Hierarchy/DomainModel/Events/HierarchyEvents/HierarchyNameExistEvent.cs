namespace Hierarchy.DomainModel.Events.HierarchyEvents
{
	/// <summary>
	/// Event throws when hierarchy has existing name
	/// </summary>
	public class HierarchyNameExistEvent<T, TC> : BaseExceptionEvent<T> where T : Hierarchy<TC> where TC : HierarchyElement<TC>
	{
		/// <summary>
		/// Thrown as an exception when another hierarchy already uses the same name.
		/// </summary>
		public HierarchyNameExistEvent(T a_source) : base(a_source) { }
	}
}
