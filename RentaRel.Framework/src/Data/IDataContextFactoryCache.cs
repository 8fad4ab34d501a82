using System;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Keeps what is costly to build for a data context factory (e.g. a mapped session factory) once per name,
  /// so that factories may be created often.
  /// </summary>
  public interface IDataContextFactoryCache
  {
    /// <summary>
    /// Returns the object kept under <paramref name="a_name"/>, built by <paramref name="a_create"/> the first time.
    /// </summary>
    T GetOrCreate<T>(string a_name, Func<T> a_create) where T : class;
  }
}
