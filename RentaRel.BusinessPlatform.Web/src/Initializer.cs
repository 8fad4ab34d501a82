/*
 * Starts three warm-up jobs in the background when the module loads: reading configuration
 * sections, checking the license, and loading referenced assemblies. Run counts each job in two
 * shared counters and collects its exceptions in a shared bag. FinishLoading polls the running
 * counter until it reaches zero and then throws any collected exceptions together. The module
 * initializer must have run before FinishLoading is called, or FinishLoading throws at once.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Compilation;
using System.Runtime.CompilerServices;
using RentaRel.archITekt.Core.License.Architekt;

namespace RentaRel.BusinessPlatform.Web;

public class Initializer
{
    /// <summary>
    /// Counts jobs that have started but not yet finished; Run's finally block decrements it, so a
    /// failed job also counts as done.
    /// </summary>
    private static int _runningCount;
    private static int _executedCount;
    private static readonly ConcurrentBag<Exception> Exceptions = new();

    public static void FinishLoading()
    {
        var start = DateTime.UtcNow;
        // Zero means Run was never called, so the wait loop would otherwise return at once with
        // nothing loaded.
        if (_executedCount == default)
            throw new InvalidOperationException("Module initializer was not invoked by the runtime.");

        while (_runningCount > 0)
        {
            Thread.Sleep(5);
            // Polls every 5 ms and gives up after one minute, attaching any exceptions gathered so
            // far.
            if (DateTime.UtcNow - start > TimeSpan.FromMinutes(1))
            {
                throw Exceptions.Count > 0
                    ? new InvalidOperationException("Timed out during initialization", new AggregateException(Exceptions))
                    : new InvalidOperationException("Timed out during initialization");
            }
        }

        if (Exceptions.Count > 0)
            throw new AggregateException(Exceptions);
    }

    [ModuleInitializer]
    internal static void Initialize()
    {
        Run(() =>
        {
            // The results are discarded; the calls only make the sections load ahead of first use.
            ConfigurationManager.GetSection("connectionStrings");
            ConfigurationManager.GetSection("nlog");
            ConfigurationManager.GetSection("rentarel.framework.log");
        });

        Run(() => new ArchitektLicense(ArchitektComponents.Web).EnsureCanStart());

        Run(() => { BuildManager.GetReferencedAssemblies().Cast<Assembly>().ToList(); });
    }

    private static void Run(Action action)
    {
        Interlocked.Increment(ref _runningCount);
        // Both counters rise before the task is queued, so FinishLoading cannot see zero running
        // jobs while one is still pending.
        Interlocked.Increment(ref _executedCount);

        Task.Run(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Exceptions.Add(ex);
            }
            finally
            {
                Interlocked.Decrement(ref _runningCount);
            }
        });
    }
}
