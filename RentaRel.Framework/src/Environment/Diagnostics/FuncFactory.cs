/*
 * Adapters that let plain delegates act as diagnosable factories for Diagnoser.AddFactory.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.Framework.Environment.Diagnostics
{
  public class FuncFactory : IDiagnosableFactory
  {
    private readonly Func<int, IDiagnosable> m_factory;

    public FuncFactory(Func<int, IDiagnosable> a_factory)
    {
      m_factory = a_factory;
    }

    public IEnumerable<IDiagnosable> Create(int a_level)
    {
      // The iterator defers the delegate call until enumeration and calls it again on each
      // enumeration; it yields exactly one item, which may be null.
      yield return m_factory(a_level);
    }
  }

  public class FuncEnumerableFactory : IDiagnosableFactory
  {
    private readonly Func<int, IEnumerable<IDiagnosable>> m_factory;

    public FuncEnumerableFactory(Func<int, IEnumerable<IDiagnosable>> a_factory)
    {
      m_factory = a_factory;
    }

    public IEnumerable<IDiagnosable> Create(int a_level)
    {
      return m_factory(a_level);
    }
  }
}
