/*
 * Wraps an action that can be switched off, so Execute does nothing while Enabled is false.
 */
using System;
using System.Reactive.Disposables;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public class SwitchableCallback
  {
    private readonly Action _action;

    public bool Enabled { get; set; } = true;

    public SwitchableCallback(Action action)
    {
      this._action = action;
    }

    public void Execute()
    {
      if (!this.Enabled)
        return;
      this._action();
    }

    /// <summary>
    /// The returned handle restores the state held before this call, so nested scopes unwind in
    /// reverse order.
    /// </summary>
    public IDisposable WithState(bool newState)
    {
      bool enabled = this.Enabled;
      this.Enabled = newState;
      Action onDispose = () => this.Enabled = enabled;
      return Disposable.Create(onDispose);
    }
  }
}
