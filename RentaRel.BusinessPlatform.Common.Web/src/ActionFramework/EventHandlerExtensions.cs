using System;
using System.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.ActionFramework
{
  /// <summary>
  /// Raising action events.
  /// </summary>
  public static class EventHandlerExtensions
  {
    /// <summary>
    /// Raises the event with each handler called once, even when it was subscribed more than once.
    /// </summary>
    public static void FireOnce<T>(this EventHandler<T> a_handler, object a_sender, T a_args)
    {
      foreach (var handler in a_handler?.GetInvocationList().Distinct().Cast<EventHandler<T>>() ?? Enumerable.Empty<EventHandler<T>>())
        handler(a_sender, a_args);
    }
  }
}
