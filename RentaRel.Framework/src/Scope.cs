namespace RentaRel.Framework
{
  /// <summary>
  /// The lifetime of an object registered in <see cref="ObjectBuilder"/>.
  /// </summary>
  public enum Scope
  {
    /// <summary>A new object for every resolve; the container default.</summary>
    Local,
    /// <summary>One object shared by the whole process.</summary>
    Global,
    /// <summary>One object shared within a single resolve (one object graph).</summary>
    PerResolve,
    /// <summary>A new object for every resolve.</summary>
    Prototype,
    /// <summary>One object for the container.</summary>
    Singleton,
    /// <summary>One object for the application.</summary>
    Application,
    /// <summary>One object for the application instance.</summary>
    ApplicationInstance,
    /// <summary>One object per thread.</summary>
    PerThread,
    /// <summary>One object per HTTP session.</summary>
    PerHttpSession,
    /// <summary>A new object for every dependency.</summary>
    PerDependency,
    /// <summary>One object shared by the dependencies of one layer, i.e. within a single resolve.</summary>
    PerLayerDependency,
    /// <summary>One object per container in a container hierarchy.</summary>
    Hierarchical
  }
}
