// Stands in for VTS2.Base.Data.ErrorDescrs, the list of processing errors a VTS2 thread collects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace VTS2.Base.Data {
  /// <summary>
  /// Processing errors; each one added is also passed to a handler.
  /// </summary>
  public class ErrorDescrs : IEnumerable<string> {
    private readonly List<string> m_errors = new List<string>();
    private readonly Action<string> m_onAdded;

    private ErrorDescrs(Action<string> a_onAdded) {
      m_onAdded = a_onAdded;
    }

    /// <summary>
    /// An empty list that passes each new error to <paramref name="a_onAdded"/>.
    /// </summary>
    public static ErrorDescrs Create(Action<string> a_onAdded) => new ErrorDescrs(a_onAdded);

    /// <summary>
    /// Adds an error.
    /// </summary>
    public void Add(string a_error) {
      m_errors.Add(a_error);
      m_onAdded?.Invoke(a_error);
    }

    /// <summary>
    /// Gets the number of errors.
    /// </summary>
    public int Count => m_errors.Count;

    public IEnumerator<string> GetEnumerator() => m_errors.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
