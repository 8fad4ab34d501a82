/*
 * A flag that reads true from Set until Dispose.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
  public class ScopedFlag : IDisposable
  {
    private bool _set;

    public void Dispose()
    {
      this._set = false;
    }

    public IDisposable Set()
    {
      this._set = true;
      return this;
    }

    public static implicit operator bool(ScopedFlag flag)
    {
      return flag._set;
    }

    /// <summary>
    /// Runs func and then clears the flag, even if func throws; the flag is not set before func
    /// runs.
    /// </summary>
    public T WithFlag<T>(Func<T> func)
    {
      T obj=default(T);
      using (this)
        obj = func();
      return obj;
    }
  }
}
