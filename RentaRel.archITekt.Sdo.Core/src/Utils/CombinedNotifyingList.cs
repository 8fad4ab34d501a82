/*
 * Merges several independently updated lists into one view and raises ListChanged with the whole
 * combined sequence whenever any part is replaced. Parts are added through CreatePart, keep
 * creation order and are never removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public class CombinedNotifyingList<T>
	{
		public event Action<IEnumerable<T>>? ListChanged;
		private readonly IList<NotifyingPart> _parts = new List<NotifyingPart>();

		private void OnPartChanged()
		{
			// The argument is a deferred SelectMany over the live parts, so a handler that
			// enumerates it later sees the values at that later time.
			ListChanged?.Invoke(_parts.SelectMany(i => i));
		}

		public INotifyingPart<T> CreatePart()
		{
			var part = new NotifyingPart(this);
			_parts.Add(part);
			return part;
		}

		private class NotifyingPart : INotifyingPart<T>
		{
			private readonly CombinedNotifyingList<T> _parent;
			private IReadOnlyCollection<T> _values = Array.Empty<T>();

			public NotifyingPart(CombinedNotifyingList<T> parent)
			{
				_parent = parent;
			}

			public void UpdateSource(IEnumerable<T> values)
			{
				// ToList snapshots the caller's sequence, so later changes to it stay out of the
				// combined view.
				_values = values.ToList();

				_parent.OnPartChanged();
			}

			public IEnumerator<T> GetEnumerator()
			{
				return _values.GetEnumerator();
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return this.GetEnumerator();
			}

			public int Count => _values.Count;
		}
	}
}
