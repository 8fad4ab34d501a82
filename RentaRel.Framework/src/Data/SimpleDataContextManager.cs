using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// The simple data context manager: one data context per name and scope. A scope is opened on the current thread
  /// with <see cref="CreateScoped"/> or <see cref="ContinueScoped"/> in a <c>using</c>; the contexts created within it
  /// are disposed when it ends.
  /// </summary>
  public class SimpleDataContextManager : IDataContextManager
  {
    [ThreadStatic]
    private static ContextScope Sm_current;

    #region Scopes

    /// <summary>
    /// Opens a new scope on the current thread: the contexts used until it is disposed are its own, and an enclosing
    /// scope gets its contexts back afterwards.
    /// </summary>
    public static IDisposable CreateScoped()
    {
      Sm_current = new ContextScope(Sm_current);
      return Sm_current;
    }

    /// <summary>
    /// Continues the scope open on the current thread, or opens a new one when there is none.
    /// </summary>
    public static IDisposable ContinueScoped()
    {
      if (Sm_current != null)
        return new JoinedScope();

      return CreateScoped();
    }

    #endregion

    #region IDataContextManager Members

    public IDataContext GetDataContext(string a_name)
    {
      if (Sm_current == null)
        throw new InvalidOperationException(
          $"No data context scope is open on this thread for '{a_name}': use SimpleDataContextManager.CreateScoped() or ContinueScoped().");

      return Sm_current.GetDataContext(a_name);
    }

    #endregion

    /// <summary>
    /// The contexts of one scope.
    /// </summary>
    private sealed class ContextScope : IDisposable
    {
      private readonly ContextScope m_outer;
      private readonly Dictionary<string, IDataContext> m_contexts = new Dictionary<string, IDataContext>();
      private bool m_disposed;

      public ContextScope(ContextScope a_outer)
      {
        m_outer = a_outer;
      }

      public IDataContext GetDataContext(string a_name)
      {
        IDataContext context;
        if (!m_contexts.TryGetValue(a_name, out context))
        {
          var factory = ObjectBuilder.GetInstance<IDataContextFactory>(a_name);
          context = factory is INamedDataContextFactory named ? named.CreateDataContext(a_name) : factory.CreateDataContext();
          m_contexts.Add(a_name, context);
        }

        return context;
      }

      public void Dispose()
      {
        if (m_disposed)
          return;

        m_disposed = true;
        Sm_current = m_outer;
        foreach (var context in m_contexts.Values)
          context.Dispose();
      }
    }

    /// <summary>
    /// A <c>using</c> that joined the open scope: ending it leaves the scope open.
    /// </summary>
    private sealed class JoinedScope : IDisposable
    {
      public void Dispose()
      {
      }
    }
  }
}
