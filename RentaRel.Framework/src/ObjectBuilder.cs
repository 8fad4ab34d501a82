using System;
using System.Collections.Generic;
using System.Web;
using CommonServiceLocator;
using Unity;
using Unity.Injection;
using Unity.Lifetime;

namespace RentaRel.Framework
{
  /// <summary>
  /// The application object builder: a static facade over one Unity container.
  /// A later registration of the same type and name replaces the earlier one.
  /// </summary>
  public static class ObjectBuilder
  {
    private static readonly IUnityContainer Sm_container = new UnityContainer();
    private static readonly IServiceLocator Sm_serviceLocator = new UnityServiceLocator(Sm_container);

    #region Properties

    /// <summary>
    /// Gets the container behind the builder.
    /// </summary>
    public static IUnityContainer CurrentContainer => Sm_container;

    /// <summary>
    /// Gets a service locator that resolves from <see cref="CurrentContainer"/>.
    /// </summary>
    public static IServiceLocator CurrentServiceLocator => Sm_serviceLocator;

    #endregion

    #region Registration

    /// <summary>
    /// Registers <typeparamref name="TTo"/> as the default implementation of <typeparamref name="TFrom"/>.
    /// </summary>
    public static void RegisterType<TFrom, TTo>(Scope a_scope = Scope.Prototype) where TTo : TFrom
    {
      RegisterType(typeof(TFrom), typeof(TTo), null, a_scope);
    }

    /// <summary>
    /// Registers <typeparamref name="TTo"/> as the implementation of <typeparamref name="TFrom"/> under <paramref name="a_name"/>.
    /// </summary>
    public static void RegisterType<TFrom, TTo>(string a_name, Scope a_scope = Scope.Prototype, params InjectionMember[] a_injectionMembers)
      where TTo : TFrom
    {
      RegisterType(typeof(TFrom), typeof(TTo), a_name, a_scope, a_injectionMembers);
    }

    /// <summary>
    /// Registers <paramref name="a_to"/> as the implementation of <paramref name="a_from"/> under <paramref name="a_name"/>
    /// (<see langword="null"/> for the default).
    /// </summary>
    public static void RegisterType(Type a_from, Type a_to, string a_name, Scope a_scope, params InjectionMember[] a_injectionMembers)
    {
      Sm_container.RegisterType(a_from, a_to, a_name, (ITypeLifetimeManager)CreateLifetimeManager(a_scope), a_injectionMembers);
    }

    /// <summary>
    /// Registers an existing object as the default <typeparamref name="T"/>.
    /// </summary>
    public static void RegisterInstance<T>(T a_instance, Scope a_scope = Scope.Singleton)
    {
      RegisterInstance(typeof(T), null, a_instance, a_scope);
    }

    /// <summary>
    /// Registers an existing object as the default <paramref name="a_type"/>.
    /// </summary>
    public static void RegisterInstance(Type a_type, object a_instance)
    {
      RegisterInstance(a_type, null, a_instance, Scope.Singleton);
    }

    /// <summary>
    /// Registers an existing object as <paramref name="a_type"/> under <paramref name="a_name"/>. The object stays
    /// its owner's: every resolve returns it, and the container does not dispose it, not even when a later
    /// registration replaces it, so the scope changes nothing for it.
    /// </summary>
    public static void RegisterInstance(Type a_type, string a_name, object a_instance, Scope a_scope)
    {
      Sm_container.RegisterInstance(a_type, a_name, a_instance, new OwnedInstanceLifetimeManager());
    }

    /// <summary>
    /// Registers a factory that builds the default <typeparamref name="T"/>. Without a scope the factory runs on every resolve.
    /// </summary>
    public static void RegisterFactory<T>(Func<IUnityContainer, T> a_factory, Scope? a_scope = null)
    {
      RegisterFactory(null, a_factory, a_scope);
    }

    /// <summary>
    /// Registers a factory that builds the default <typeparamref name="T"/> from an object of a type that implements it (known
    /// only when the factory runs). Without a scope the factory runs on every resolve.
    /// </summary>
    public static void RegisterFactory<T>(Func<IUnityContainer, object> a_factory, Scope? a_scope = null)
    {
      Sm_container.RegisterFactory(typeof(T), null, (c, t, n) => a_factory(c),
        (IFactoryLifetimeManager)CreateLifetimeManager(a_scope ?? Scope.Prototype));
    }

    /// <summary>
    /// Registers a factory that builds <typeparamref name="T"/> under <paramref name="a_name"/>. Without a scope the factory runs
    /// on every resolve.
    /// </summary>
    public static void RegisterFactory<T>(string a_name, Func<IUnityContainer, T> a_factory, Scope? a_scope = null)
    {
      Sm_container.RegisterFactory(typeof(T), a_name, (c, t, n) => a_factory(c),
        (IFactoryLifetimeManager)CreateLifetimeManager(a_scope ?? Scope.Prototype));
    }

    #endregion

    #region Resolving

    /// <summary>
    /// Returns the default <typeparamref name="T"/>.
    /// </summary>
    public static T GetInstance<T>() => (T)GetInstance(typeof(T), null);

    /// <summary>
    /// Returns the <typeparamref name="T"/> registered under <paramref name="a_name"/>.
    /// </summary>
    public static T GetInstance<T>(string a_name) => (T)GetInstance(typeof(T), a_name);

    /// <summary>
    /// Returns the default <paramref name="a_type"/>.
    /// </summary>
    public static object GetInstance(Type a_type) => GetInstance(a_type, null);

    private static object GetInstance(Type a_type, string a_name) => Sm_container.Resolve(a_type, a_name);

    /// <summary>
    /// Returns every named registration of <typeparamref name="T"/> (the default, unnamed one is not included).
    /// </summary>
    public static IEnumerable<T> GetAllInstances<T>() => Sm_container.ResolveAll<T>();

    #endregion

    private static LifetimeManager CreateLifetimeManager(Scope a_scope)
    {
      switch (a_scope)
      {
        case Scope.Global:
          return new SingletonLifetimeManager();
        case Scope.Singleton:
        case Scope.Application:
        case Scope.ApplicationInstance:
          return new ContainerControlledLifetimeManager();
        case Scope.PerResolve:
        case Scope.PerLayerDependency:
          return new PerResolveLifetimeManager();
        case Scope.PerThread:
          return new PerThreadLifetimeManager();
        case Scope.PerHttpSession:
          return new HttpSessionLifetimeManager();
        case Scope.Hierarchical:
          return new HierarchicalLifetimeManager();
        default:
          return new TransientLifetimeManager();
      }
    }

    /// <summary>
    /// Holds a registered object without taking it over (Unity's own managers dispose the object they hold when
    /// their registration is replaced).
    /// </summary>
    private sealed class OwnedInstanceLifetimeManager : LifetimeManager, IInstanceLifetimeManager
    {
      private object m_value = NoValue;

      public override object GetValue(ILifetimeContainer a_container = null) => m_value;

      public override void SetValue(object a_newValue, ILifetimeContainer a_container = null) => m_value = a_newValue;

      public override void RemoveValue(ILifetimeContainer a_container = null) => m_value = NoValue;

      protected override LifetimeManager OnCreateLifetimeManager() => new OwnedInstanceLifetimeManager();
    }

    /// <summary>
    /// Keeps one object per HTTP session, in the session state of the current request.
    /// </summary>
    private sealed class HttpSessionLifetimeManager : LifetimeManager, ITypeLifetimeManager, IFactoryLifetimeManager
    {
      private readonly string m_key = "ObjectBuilder:" + Guid.NewGuid();

      public override object GetValue(ILifetimeContainer a_container = null) =>
        HttpContext.Current.Session[m_key] ?? NoValue;

      public override void SetValue(object a_newValue, ILifetimeContainer a_container = null) =>
        HttpContext.Current.Session[m_key] = a_newValue;

      public override void RemoveValue(ILifetimeContainer a_container = null) =>
        HttpContext.Current.Session.Remove(m_key);

      protected override LifetimeManager OnCreateLifetimeManager() => new HttpSessionLifetimeManager();
    }

    /// <summary>
    /// Exposes the container as an <see cref="IServiceLocator"/>.
    /// </summary>
    private sealed class UnityServiceLocator : ServiceLocatorImplBase
    {
      private readonly IUnityContainer m_container;

      public UnityServiceLocator(IUnityContainer a_container)
      {
        m_container = a_container;
      }

      protected override object DoGetInstance(Type a_serviceType, string a_key) => m_container.Resolve(a_serviceType, a_key);

      protected override IEnumerable<object> DoGetAllInstances(Type a_serviceType) => m_container.ResolveAll(a_serviceType);
    }
  }
}
