/*
 * Extension methods on ICollection that add items or run an action over them, reporting progress
 * to a callback that takes a current count and a total, and checking cancellation between items.
 * Fill pulls items from a caller function chunk by chunk, while ForEachEx walks the collection and
 * limits its reports by elapsed time.
 */
namespace System.Collections.Generic
{
    using System.Diagnostics;
    using System.Threading;
    using JetBrains.Annotations;

    public static class CollectionExtensions
    {
        public static void Fill<TResult> ([NotNull] this ICollection<TResult> a_this, int a_total, int a_chunkSize, Func<int,int,IEnumerable<TResult>> a_fillingFunction, [NotNull] Action<int, int> a_progress, CancellationToken a_cancellationToken = default) {
            // Rounds up so a partial last chunk is still fetched: a total of 10 in chunks of 4
            // gives 2.5, so 3 calls with indices 0, 1 and 2.
            var itterationsRequired = Math.Ceiling(((double) a_total) / a_chunkSize);

            a_progress(0, a_total);
            for (var i = 0; i < itterationsRequired; ++i) {
                foreach (var item in a_fillingFunction(i,a_chunkSize)) {
                    a_cancellationToken.ThrowIfCancellationRequested();
                    a_this.Add(item);
                }
                // Reports the offset at which the finished chunk began (0, 4, 8 in that example);
                // the call after the loop reports the total.
                a_progress(i * a_chunkSize, a_total);
            }
            a_progress(a_total, a_total);
        }


	    ///<summary>
	    ///    Same as ForEach extension method but does progress reporting
	    ///</summary>
	    public static void ForEachEx<TResult>([NotNull] this ICollection<TResult> a_this, [NotNull] Action<TResult> a_func, [CanBeNull] Action<int, int, TResult> a_progress, CancellationToken a_cancellationToken = default, int a_reportInterval = 40) {
            var progress = 0;
            var total = a_this.Count;

            a_progress?.Invoke(progress, total, default);

            var stopWatch = new Stopwatch();

            stopWatch.Start();

            foreach (var item in a_this) {
                a_cancellationToken.ThrowIfCancellationRequested();

                a_func(item);
                ++progress;
                // Reports only after the interval in milliseconds has passed since the last
                // report, so many fast items share one callback.
                if (stopWatch.ElapsedMilliseconds > a_reportInterval) {
                    a_progress?.Invoke(progress, total, item);
                    stopWatch.Restart();
                }
            }
            stopWatch.Stop();
            a_progress?.Invoke(total, total, default);
        }
    }
}
