using System;

namespace RentaRel.Framework.Caching
{
  /// <summary>
  /// Application-wide cache; the repository comes from the provider the host sets at start-up
  /// (a web application sets WebCacheRepositoryProvider.ProvideRepositoryInstance).
  /// </summary>
  public static class ApplicationCache
  {
    #region Fields
    private static Func<ICache> m_repositoryProvider;
    #endregion

    #region Public methods
    public static void SetCacheRepositoryProvider(Func<ICache> a_repositoryProvider)
    {
      m_repositoryProvider = a_repositoryProvider;
    }

    /// <summary>
    /// Returns default(T) when the key is not cached or holds a value of another type.
    /// </summary>
    public static T Get<T>(string a_key)
    {
      object value = Repository.Get(a_key);
      return value is T ? (T)value : default(T);
    }

    /// <summary>
    /// Caches a value that does not expire.
    /// </summary>
    public static void Insert<T>(string a_key, T a_value)
    {
      Insert(a_key, a_value, TimeSpan.Zero, TimeSpan.Zero);
    }

    /// <summary>
    /// Caches a value that expires a_absoluteExpiration from now.
    /// </summary>
    public static void Insert<T>(string a_key, T a_value, TimeSpan a_absoluteExpiration)
    {
      Insert(a_key, a_value, a_absoluteExpiration, TimeSpan.Zero);
    }

    /// <summary>
    /// TimeSpan.Zero for either span means no expiration of that kind.
    /// </summary>
    public static void Insert<T>(string a_key, T a_value, TimeSpan a_absoluteExpiration, TimeSpan a_slidingExpiration)
    {
      Repository.Insert(a_key, a_value, a_absoluteExpiration, a_slidingExpiration);
    }
    #endregion

    #region Private members
    private static ICache Repository
    {
      get
      {
        if(m_repositoryProvider == null)
        {
          throw new InvalidOperationException("ApplicationCache: no cache repository provider is set (SetCacheRepositoryProvider).");
        }
        return m_repositoryProvider();
      }
    }
    #endregion
  }
}
