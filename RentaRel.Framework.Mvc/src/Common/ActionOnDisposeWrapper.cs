/*
 * Runs the supplied action each time Dispose is called, so a using block can emit closing work.
 */
using System;

namespace RentaRel.Framework.Mvc.Common
{
	public class ActionOnDisposeWrapper : IDisposable
	{
		private readonly Action _action;

		public ActionOnDisposeWrapper(Action action)
		{
			_action = action;
		}

		public void Dispose()
		{
			_action();
		}
	}
}
