/*
 * Tracks one named scope at a time. BeginScope stores the name and returns this object, so
 * disposing the returned value closes the scope. Scopes cannot nest: a second BeginScope before
 * Dispose throws, and so does disposing twice.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.Transformations.CSharpCode.Internals
{
  public sealed class SdoExecutionScope : IDisposable
  {
    private string _current;

    public string Current => _current ?? throw new InvalidOperationException("Scope was not opened.");

    public bool Opened => _current != null;

    public IDisposable BeginScope(string name)
    {
      // A null or empty name is rejected, because a null _current is what marks the scope as
      // closed.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentException("Scope name can not be empty.");
      }

      if (_current != null)
      {
        throw new Exception($"There is already scope in use ({Current}).");
      }

      _current = name;
      return this;
    }

    public void Dispose()
    {
      if (_current == null)
      {
        throw new Exception("No scope to close.");
      }

      _current = null;
    }
  }
}
