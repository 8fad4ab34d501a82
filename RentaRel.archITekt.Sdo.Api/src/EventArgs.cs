using System;

namespace RentaRel.archITekt.Sdo.Api {
  /// <summary>
  /// Event data carrying a single value.
  /// </summary>
  public class EventArgs<T> : EventArgs {
    /// <summary>
    /// Creates the event data for <paramref name="a_value"/>.
    /// </summary>
    public EventArgs(T a_value) {
      Value = a_value;
    }

    /// <summary>
    /// Gets the value the event is about.
    /// </summary>
    public T Value { get; }
  }
}
