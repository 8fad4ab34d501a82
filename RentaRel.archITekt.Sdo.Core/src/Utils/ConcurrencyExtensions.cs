/*
 * Runs an action under a ReaderWriterLockSlim read or write lock with release in a finally block,
 * and turns a WaitHandle into a Task through a thread-pool wait registration.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	internal static class ConcurrencyExtensions
	{
		public static void WithWriteLock(this ReaderWriterLockSlim rwLock, Action action)
		{
			rwLock.EnterWriteLock();
			try
			{
				action();
			}
			finally
			{
				// Exiting only when this thread holds the lock avoids a
				// SynchronizationLockException if the action already released it.
				if (rwLock.IsWriteLockHeld)
				{
					rwLock.ExitWriteLock();
				}
			}
		}

		public static T WithReadLock<T>(this ReaderWriterLockSlim rwLock, Func<T> action)
		{
			rwLock.EnterReadLock();
			try
			{
				return action();
			}
			finally
			{
				if (rwLock.IsReadLockHeld)
				{
					rwLock.ExitReadLock();
				}
			}
		}

		public static Task AsTask(this WaitHandle handle) => AsTask(handle, Timeout.InfiniteTimeSpan);

		public static Task AsTask(this WaitHandle handle, TimeSpan timeout)
		{
			var tcs = new TaskCompletionSource<object?>();
			// The callback runs once on a pool thread: a timeout cancels the task, and a signal
			// completes it with null. The infinite overload never times out.
			var registration = ThreadPool.RegisterWaitForSingleObject(
				handle,
				(state, timedOut) => {
					var localTcs = (TaskCompletionSource<object>)state!;
					if (timedOut)
					{
						localTcs.TrySetCanceled();
					}
					else
					{
						localTcs.TrySetResult(null!);
					}
				}, tcs, timeout, executeOnlyOnce: true);
			// Unregisters the wait once the task finishes either way, freeing the registration
			// held by the thread pool.
			tcs.Task.ContinueWith(
				(_, state) => ((RegisteredWaitHandle)state!).Unregister(null!),
				registration, TaskScheduler.Default);
			return tcs.Task;
		}
	}
}
