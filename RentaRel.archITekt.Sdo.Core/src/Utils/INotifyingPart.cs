using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	/// <summary>
	/// One part of a <see cref="CombinedNotifyingList{T}"/>: a snapshot of values that its owner
	/// replaces as a whole.
	/// </summary>
	public interface INotifyingPart<T> : IReadOnlyCollection<T>
	{
		/// <summary>
		/// Replaces the part's values and tells the combined list.
		/// </summary>
		void UpdateSource(IEnumerable<T> values);
	}
}
