/*
 * Keeps event handlers attached to exactly the current value. Assigning a value runs the unbinder
 * on the old one, then the binder on the new one, and Dispose clears the value so its handlers are
 * detached.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public class EventProxy<T> : IDisposable where
		T : class
	{
		private readonly Action<T> _binder;
		private readonly Action<T> _unbinder;
		private T? _value;

		public T? Value
		{
			get => _value;
			set
			{
				// Reassigning the same instance does nothing, so handlers are never bound twice.
				if (_value == value)
				{
					return;
				}
				if (_value != null)
				{
					_unbinder(_value);
				}

				_value = value;
				if (_value != null)
				{
					_binder(_value);
				}
			}
		}

		public EventProxy(Action<T> binder, Action<T> unbinder)
		{
			_binder = binder;
			_unbinder = unbinder;
		}

		public static implicit operator T?(EventProxy<T> proxy) => proxy.Value;

		public void Dispose()
		{
			Value = default;
		}
	}
}
