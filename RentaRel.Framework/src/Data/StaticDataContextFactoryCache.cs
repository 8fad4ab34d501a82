using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// A <see cref="IDataContextFactoryCache"/> that keeps its objects for the life of the process.
  /// </summary>
  public class StaticDataContextFactoryCache : IDataContextFactoryCache
  {
    private static readonly Dictionary<string, object> Sm_items = new Dictionary<string, object>();

    public T GetOrCreate<T>(string a_name, Func<T> a_create) where T : class
    {
      lock (Sm_items)
      {
        object item;
        if (!Sm_items.TryGetValue(a_name, out item))
        {
          item = a_create();
          Sm_items[a_name] = item;
        }

        return (T)item;
      }
    }
  }
}
