/*
 * Backs ApplicationCache with the ASP.NET application cache. Every call to
 * ProvideRepositoryInstance returns the same repository object, which passes reads and writes to
 * HttpRuntime.Cache and turns a zero TimeSpan into that cache's no-expiration value.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace RentaRel.Framework.Caching.WebCache
{
  /// <summary>
  /// Serves the ASP.NET application cache (HttpRuntime.Cache) as the ApplicationCache repository.
  /// </summary>
  public static class WebCacheRepositoryProvider
  {
    private static readonly ICache m_repository = new WebCacheRepository();

    public static ICache ProvideRepositoryInstance()
    {
      return m_repository;
    }

    private class WebCacheRepository : ICache
    {
      public object Get(string a_key)
      {
        return HttpRuntime.Cache.Get(a_key);
      }

      public void Insert(string a_key, object a_value, TimeSpan a_absoluteExpiration, TimeSpan a_slidingExpiration)
      {
        // A nonzero absolute span becomes a UTC deadline, for example now plus 10 minutes. The
        // ASP.NET cache accepts only one of the two expiration kinds per item, so callers should
        // set at most one span.
        HttpRuntime.Cache.Insert(a_key,
                                 a_value,
                                 null,
                                 a_absoluteExpiration == TimeSpan.Zero ? Cache.NoAbsoluteExpiration : DateTime.UtcNow.Add(a_absoluteExpiration),
                                 a_slidingExpiration == TimeSpan.Zero ? Cache.NoSlidingExpiration : a_slidingExpiration);
      }
    }
  }
}
