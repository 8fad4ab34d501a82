namespace Hierarchy.DomainModel.Events.UnitEvents
{
	/// <summary>
	/// Event throws when unit has empty primary id property
	/// </summary>
	public class UnitHasEmptyPrimaryIdEvent : BaseExceptionEvent<Unit>
	{
		/// <summary>
		/// Thrown when a unit has an empty primary id.
		/// </summary>
		public UnitHasEmptyPrimaryIdEvent(Unit a_unit) : base(a_unit) { }
	}
	/// <summary>
	/// Event throws when master unit has empty primary id property
	/// </summary>
	public class MasterUnitHasEmptyPrimaryIdEvent : BaseExceptionEvent<Unit> {
        /// <summary>
        /// Thrown when the unit that a merge targets has an empty primary id.
        /// </summary>
        public MasterUnitHasEmptyPrimaryIdEvent(Unit a_unit) : base(a_unit) { }
    }
	/// <summary>
	/// Event throws when master unit id cannot be parsed
	/// </summary>
	public class UnableToParseMasterUnitID : BaseExceptionEvent<Unit> {
        /// <summary>
        /// Thrown when the merge target's id text cannot be parsed into a number.
        /// </summary>
        public UnableToParseMasterUnitID(Unit a_unit) : base(a_unit) { }
    }
}
