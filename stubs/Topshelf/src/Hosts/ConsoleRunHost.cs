// Stand-in for Topshelf's console run host: runs the service in the console until Ctrl+C,
// SIGINT or SIGTERM (Mono) or a Stop call, then stops it.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using Topshelf.HostConfigurators;

namespace Topshelf.Hosts {
  /// <summary>
  /// Runs the service in the console; it is the <see cref="HostControl"/> the service's start
  /// callback gets.
  /// </summary>
  public sealed class ConsoleRunHost : Host, HostControl {
    #region Fields

    private readonly HostConfigurator m_settings;
    private readonly ManualResetEvent m_stopRequested = new ManualResetEvent(false);

    #endregion // Fields

    internal ConsoleRunHost(HostConfigurator a_settings) {
      m_settings = a_settings;
    }

    #region Host Members

    /// <summary>
    /// Constructs the service, calls its before-start and start callbacks, waits for a stop
    /// request, then calls its before-stop and stop callbacks.
    /// </summary>
    public TopshelfExitCode Run() {
      var service = m_settings.m_service;
      try {
        service.Construct(m_settings);
        var startContext = new Context(this);
        service.BeforeStart(startContext);
        if (startContext.IsStartCancelled) {
          Console.Error.WriteLine("The start of service '{0}' was cancelled.", m_settings.Name);
          return TopshelfExitCode.StartServiceFailed;
        }

        // Hooked before the start callback, so a stop asked for while starting is not lost.
        HookStopSignals();
        if (!service.Start(this)) {
          Console.Error.WriteLine("Service '{0}' did not start.", m_settings.Name);
          return TopshelfExitCode.StartServiceFailed;
        }
      } catch (Exception e) {
        Console.Error.WriteLine("Service '{0}' failed to start: {1}", m_settings.Name, e);
        return TopshelfExitCode.StartServiceFailed;
      }

      Console.WriteLine("Service '{0}' is running; press Ctrl+C (or send SIGTERM) to stop it.", m_settings.Name);
      m_stopRequested.WaitOne();

      try {
        service.BeforeStop(new Context(this));
        service.Stop(this);
      } catch (Exception e) {
        Console.Error.WriteLine("Service '{0}' failed to stop: {1}", m_settings.Name, e);
        return TopshelfExitCode.StopServiceFailed;
      }
      return TopshelfExitCode.Ok;
    }

    #endregion // Host Members

    #region HostControl Members

    public void RequestAdditionalTime(TimeSpan a_timeRemaining) {
      // A console run has no start or stop time limit.
    }

    public void Stop() {
      m_stopRequested.Set();
    }

    #endregion // HostControl Members

    #region Private Methods

    private void HookStopSignals() {
      if (Type.GetType("Mono.Runtime") != null)
        HookUnixSignals();
      else
        Console.CancelKeyPress += (a_sender, a_args) => {
          a_args.Cancel = true;
          Stop();
        };
    }

    /// <summary>
    /// Under Mono, SIGINT (Ctrl+C) and SIGTERM are caught with Mono.Posix and turned into a stop.
    /// Kept apart so that Mono.Posix is loaded only under Mono.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void HookUnixSignals() {
      var signals = new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) };
      var watcher = new Thread(() => {
        int index = UnixSignal.WaitAny(signals, -1);
        if (index >= 0 && index < signals.Length) {
          Console.WriteLine("{0} received, stopping service '{1}'.", signals[index].Signum, m_settings.Name);
          Stop();
        }
      });
      watcher.IsBackground = true;
      watcher.Name = "Topshelf signal watcher";
      watcher.Start();
    }

    #endregion // Private Methods

    #region Context

    /// <summary>
    /// The context given to the before-start and before-stop callbacks.
    /// </summary>
    private sealed class Context : HostStartContext, HostStopContext {
      private readonly ConsoleRunHost m_host;

      public Context(ConsoleRunHost a_host) {
        m_host = a_host;
      }

      public bool IsStartCancelled { get; private set; }

      public void CancelStart() {
        IsStartCancelled = true;
      }

      public void RequestAdditionalTime(TimeSpan a_timeRemaining) {
        m_host.RequestAdditionalTime(a_timeRemaining);
      }

      public void Stop() {
        m_host.Stop();
      }
    }

    #endregion // Context
  }
}
