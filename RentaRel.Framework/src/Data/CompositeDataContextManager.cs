using System;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Takes the context from the first manager when it has a scope now, else from the second.
  /// </summary>
  public class CompositeDataContextManager<TFirst, TSecond> : IDataContextManager
    where TFirst : IDataContextManager, new()
    where TSecond : IDataContextManager, new()
  {
    private readonly TFirst m_first = new TFirst();
    private readonly TSecond m_second = new TSecond();

    public IDataContext GetDataContext(string a_name)
    {
      return m_first.GetDataContext(a_name) ?? m_second.GetDataContext(a_name);
    }
  }
}
