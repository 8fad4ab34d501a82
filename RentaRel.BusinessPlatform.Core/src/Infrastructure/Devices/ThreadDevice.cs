using System;
using System.Threading;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using ZeroMQ;
using ZeroMQ.Devices;

namespace RentaRel.BusinessPlatform.Core.Infrastructure.Devices {
  /// <summary>
  /// A device that runs on a thread of its own: by default it polls its sockets and calls
  /// <see cref="OnPollTimeout"/> whenever a poll interval passes with nothing to receive. The sockets a device
  /// binds are bound when it starts, so that any number of instances may be built while only the started one
  /// serves its endpoints.
  /// </summary>
  public abstract class ThreadDevice : IDevice {
    #region Fields

    /// <summary>
    /// How long one poll waits for a message.
    /// </summary>
    protected static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(500);

    /// <summary>
    /// How long closing waits for the device's thread to end.
    /// </summary>
    private static readonly TimeSpan Sm_joinTimeout = TimeSpan.FromSeconds(30);

    private Thread m_thread;
    private volatile bool m_running;
    private bool m_disposed;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets whether the device's loop runs; clearing it ends the loop.
    /// </summary>
    public bool IsRunning {
      get { return m_running; }
      protected set { m_running = value; }
    }

    #endregion

    #region IDevice Members

    /// <summary>
    /// Binds the device's endpoints and starts its thread.
    /// </summary>
    public virtual void Start() {
      if (m_thread != null)
        return;

      OnStarting();
      IsRunning = true;
      m_thread = new Thread(RunSafe) { IsBackground = true, Name = ToString() };
      m_thread.Start();
    }

    public virtual void Stop() {
      IsRunning = false;
    }

    /// <summary>
    /// Stops the device and waits for its thread to end.
    /// </summary>
    public virtual void Close() {
      Stop();
      Join();
    }

    public void Join() {
      if (m_thread != null && m_thread != Thread.CurrentThread)
        m_thread.Join(Sm_joinTimeout);
    }

    #endregion

    #region Loop

    /// <summary>
    /// The device's loop; by default polls the sockets given by <see cref="AddSocketToPoller"/> until stopped.
    /// </summary>
    public virtual void Run() {
      IsRunning = true;
      using (var poller = new Poller()) {
        AddSocketToPoller(poller);
        while (IsRunning) {
          try {
            if (poller.Poll(PollInterval) == 0)
              OnPollTimeout();
          }
          catch (Exception ex) {
            LoggerHelper.LogMessageHandlerException(this, ex, !IsRunning);
          }
        }
      }
    }

    /// <summary>
    /// Binds what the device serves; called by <see cref="Start"/> before the thread starts.
    /// </summary>
    protected virtual void OnStarting() { }

    /// <summary>
    /// Adds the sockets the loop receives from, with their ready handlers.
    /// </summary>
    protected abstract void AddSocketToPoller(Poller poller);

    /// <summary>
    /// Called when a poll interval passed with nothing received.
    /// </summary>
    protected virtual void OnPollTimeout() { }

    private void RunSafe() {
      try {
        Run();
      }
      catch (Exception ex) {
        LoggerHelper.LogMessageHandlerException(this, ex, !IsRunning);
      }
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Closes the device and releases its sockets.
    /// </summary>
    public void Dispose() {
      if (m_disposed)
        return;
      m_disposed = true;
      Close();
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    public virtual void Dispose(bool disposing) { }

    #endregion
  }
}
