using System;

namespace RentaRel.Framework.Caching
{
  /// <summary>
  /// A cache repository behind ApplicationCache.
  /// </summary>
  public interface ICache
  {
    /// <summary>
    /// Returns null when the key is not cached.
    /// </summary>
    object Get(string a_key);

    /// <summary>
    /// TimeSpan.Zero leaves that kind of expiration out: a_absoluteExpiration counts from now, and
    /// a_slidingExpiration from the last read.
    /// </summary>
    void Insert(string a_key, object a_value, TimeSpan a_absoluteExpiration, TimeSpan a_slidingExpiration);
  }
}
