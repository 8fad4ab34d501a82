/*
 * Keeps items in one linked list split into three sections, high then normal then low, with
 * first-in first-out order inside each section. _lastHigh and _lastNormal mark the ends of the
 * first two sections, and every change runs under a lock on the list. PriorityCollection adds
 * enumeration and removal by value, and PriorityQueue adds removal from the front.
 */
using System.Collections;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Workflow.Services.Activation
{
	internal abstract class BasePriorityCollection<T>
	{
		protected readonly LinkedList<T> _queue;
		/// <summary>
		/// Null when the normal section is empty; a new normal item then goes right after the last
		/// high item, or to the front.
		/// </summary>
		protected LinkedListNode<T> _lastNormal;
		protected LinkedListNode<T> _lastHigh;

		protected BasePriorityCollection()
		{
			_queue = new LinkedList<T>();
		}

		/// <summary>
		/// Low items always go to the very end, behind every section.
		/// </summary>
		public void EnqueueLow(T a_item)
		{
			lock (_queue) _queue.AddLast(a_item);
		}

		public void EnqueueNormal(T a_item)
		{
			lock (_queue)
			{
				// Example: with high A and normal B queued, a new normal C goes after B and a
				// later high D goes after A, giving A, D, B, C.
				_lastNormal = _lastNormal != null ? _queue.AddAfter(_lastNormal, a_item) : EnqueueAfterLastHigh(a_item);
			}
		}

		private LinkedListNode<T> EnqueueAfterLastHigh(T a_item)
		{
			return _lastHigh == null ? _queue.AddFirst(a_item) : _queue.AddAfter(_lastHigh, a_item);
		}

		public void EnqueueHigh(T a_item)
		{
			lock (_queue)
			{
				_lastHigh = EnqueueAfterLastHigh(a_item);
			}
		}
	}

	internal class PriorityCollection<T> : BasePriorityCollection<T>, IEnumerable<T>
	{
		public IEnumerator<T> GetEnumerator()
		{
			return _queue.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _queue.GetEnumerator();
		}

		public int Count()
		{
			lock (_queue) return _queue.Count;
		}

		public void Remove(T a_value)
		{
			lock (_queue)
			{
				var node = _queue.Find(a_value);

				// A removed section end hands its role to the node before it, if that node is in the
				// same section; otherwise the section is now empty.
				if (_lastNormal == node)
					_lastNormal = node.Previous != _lastHigh ? node.Previous : null;

				if (_lastHigh == node)
					_lastHigh = node.Previous;

				_queue.Remove(node);
			}
		}
	}

	internal class PriorityQueue<T> : BasePriorityCollection<T>
	{
		public bool TryDequeue(out T a_item)
		{
			a_item = default(T);

			lock (_queue)
			{
				if (_queue.First != null)
				{
					// Only a section whose single node is the first one becomes empty.
					if (_lastNormal == _queue.First)
						_lastNormal = null;

					if (_lastHigh == _queue.First)
						_lastHigh = null;

					a_item = _queue.First.Value;
					_queue.RemoveFirst();
					return true;
				}
			}

			return false;
		}
	}
}
