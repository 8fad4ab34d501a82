using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;

namespace RentaRel.Framework.ComponentModel
{
  /// <summary>
  /// Represents an IServiceContainer implemented with a Dictionary of values.
  /// </summary>
  public class DictionaryServiceContainer : IServiceContainer
  {
    private readonly bool m_bUseDefault;
    private readonly Dictionary<Type, object> m_services = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="DictionaryServiceContainer" /> class.
    /// </summary>
    /// <param name="a_bUseDefault">If <see langword="true" />, will this container look in its default services for an object type you ask for.
    /// If not, this one will be the exclusive services returned.</param>
    /// <remarks>The object supports having default services by passing true to this constructor.  Using this
    /// constructor with a false value turns off the default-service behavior.  This can be very useful
    /// if you want to trap when your objects ask for a service rather than just fall back on default services.
    /// </remarks>
    public DictionaryServiceContainer(bool a_bUseDefault) =>
      m_bUseDefault = a_bUseDefault;

    /// <summary>
    /// Initializes a new instance of the <see cref="DictionaryServiceContainer" /> class.
    /// </summary>
    public DictionaryServiceContainer() : this(true) { }

    /// <summary>
    /// Gets the service object of the specified type.
    /// </summary>
    /// <param name="a_type">An object that specifies the type of service object to get.</param>
    /// <returns>A service object of type serviceType.-or- null if there is no service object of type serviceType.</returns>
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
    public object? GetService(Type a_type)
    {
      // This read takes the same lock as writers, so it cannot race with them on the plain
      // Dictionary.
      lock (m_services)
      {
        if (m_services.TryGetValue(a_type, out object? l_service))
        {
          return l_service;
        }
      }

      if (m_bUseDefault)
      {
        lock (m_services)
        {
          // With defaults on, an unknown type is created through its public parameterless
          // constructor and cached, so later calls return the same object. Interfaces or abstract
          // types throw here rather than returning null.
          return m_services[a_type] = Activator.CreateInstance(a_type);
        }
      }

      // Null is returned only when defaults are off and nothing is registered for the type.
      return null;
    }

    /// <summary>
    /// Let the container create an instance of a service by its type.
    /// 
    /// Usage:
    ///   IMyService = AddService&lt;IMyService&gt;();
    /// </summary>
    /// <typeparam name="T">The service type to create.</typeparam>
    /// <returns>An instance of the service, cast as type T</returns>
    public T? AddService<T>() =>
      (T?)GetService(typeof(T));

    /// <summary>
    /// Adds the specified service instance to this container.
    /// 
    /// Usage:
    ///   IMyService = AddService&lt;IMyService&gt;(this);
    /// </summary>
    /// <typeparam name="T">The service type to create.</typeparam>
    /// <param name="a_instance">The instance of the service to add.</param>
    /// <returns>The added instance, cast as type T.</returns>
    public T? AddService<T>(T? a_instance) =>
      (T?)AddService(typeof(T), a_instance);

    /// <summary>
    /// Adds a new service instance to this service container.
    /// 
    /// Usage:
    ///   object o = AddService(typeof(IMyService), this)
    /// </summary>
    /// <param name="a_type">The service type to add.</param>
    /// <param name="a_instance">The service instance to add.</param>
    /// <returns>The instance added to the container.</returns>
    public object? AddService(Type a_type, object? a_instance)
    {
      lock (m_services)
      {
        // This overwrites any existing entry. Null is stored as a value, and a stored null is
        // later returned as found instead of triggering default creation.
        return m_services[a_type] = a_instance;
      }
    }

    /// <summary>
    /// Adds the specified service to the service container.
    /// 
    /// Usage:
    ///   AddService(typeof(IMyService), this, true);
    /// </summary>
    /// <param name="serviceType">The type of service to add.</param>
    /// <param name="serviceInstance">An instance of the service type to add.
    /// This object must implement or inherit from the type indicated by the serviceType parameter.</param>
    /// <param name="promote"><see langword="true" /> if this service should be added to any parent service containers; otherwise, <see langword="false" />.</param>
    public void AddService(Type serviceType, object? serviceInstance, bool promote) =>
      AddService(serviceType, serviceInstance);

    /// <summary>
    /// Adds the specified service to the service container.
    /// 
    /// Usage:
    ///   AddService(typeof(IMyService), new MyService());
    /// </summary>
    /// <param name="serviceType">The type of service to add.</param>
    /// <param name="serviceInstance">An instance of the service type to add.
    /// This object must implement or inherit from the type indicated by the serviceType parameter.</param>
    [SuppressMessage("Design", "CA1062:Validate arguments of public methods")]
    void IServiceContainer.AddService(Type serviceType, object serviceInstance) =>
      AddService(serviceType, serviceInstance);

    /// <summary>
    /// Adding a service through a callback is not supported by this container.
    /// </summary>
    /// <param name="serviceType">The type of service to add.</param>
    /// <param name="callback">A callback object that is used to create the service.</param>
    public void AddService(Type serviceType, ServiceCreatorCallback callback) => 
      throw new NotSupportedException();

    /// <summary>
    /// Adding a service through a callback is not supported by this container.
    /// </summary>
    /// <param name="serviceType">The type of service to add.</param>
    /// <param name="callback">A callback object that is used to create the service.</param>
    /// <param name="promote"><see langword="true" /> if this service should be added to any parent service containers; otherwise, <see langword="false" />.</param>
    public void AddService(Type serviceType, ServiceCreatorCallback callback, bool promote) =>
      throw new NotSupportedException();

    /// <summary>
    /// Removes the specified service type from the service container.
    /// </summary>
    /// <param name="serviceType">The type of service to remove.</param>
    public void RemoveService(Type serviceType)
    {
      lock (m_services)
      {
        m_services.Remove(serviceType);
      }
    }

    /// <summary>
    /// Removes the specified service type from the service container,
    /// and optionally promotes the service to parent service containers.
    /// 
    /// Usage:
    ///   RemoveService(typeof(IMyService, true);
    /// </summary>
    /// <param name="a_serviceType">The type of service to remove.</param>
    /// <param name="a_promote"><see langword="true" /> if this service should be removed from any parent service containers; otherwise, <see langword="false" />.</param>
    public void RemoveService(Type a_serviceType, bool a_promote) =>
      RemoveService(a_serviceType);
  }
}
