/*
 * A WCF service behavior, applied as an attribute on the service class, that wraps every operation
 * call in a data context scope. ApplyDispatchBehavior adds a ScopeInitializer to each operation of
 * each endpoint. That initializer's BeforeInvoke creates the scope and returns it as correlation
 * state. WCF hands that state to AfterInvoke, which disposes it.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace RentaRel.Framework.Data.ServiceModel
{
  /// <summary>
  /// Runs each call of the service in a data context scope of its own, closed when the call ends.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class HasDataContextAttribute : Attribute, IServiceBehavior
  {
    /// <summary>
    /// No validation and no binding parameters are needed, so this member and the next one are left
    /// empty.
    /// </summary>
    public void Validate(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase)
    {
    }

    public void AddBindingParameters(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase, Collection<ServiceEndpoint> a_endpoints, BindingParameterCollection a_bindingParameters)
    {
    }

    public void ApplyDispatchBehavior(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase)
    {
      // WCF calls this while the host opens, so each operation on every endpoint built by then
      // gets one initializer.
      foreach (ChannelDispatcher channelDispatcher in a_serviceHostBase.ChannelDispatchers)
        foreach (var endpoint in channelDispatcher.Endpoints)
          foreach (var operation in endpoint.DispatchRuntime.Operations)
            operation.CallContextInitializers.Add(new ScopeInitializer());
    }

    private sealed class ScopeInitializer : ICallContextInitializer
    {
      public object BeforeInvoke(InstanceContext a_instanceContext, IClientChannel a_channel, Message a_message)
      {
        return SimpleDataContextManager.CreateScoped();
      }

      /// <summary>
      /// The correlation state is the object BeforeInvoke returned. Disposing it ends the scope,
      /// and the cast throws if that object is not IDisposable.
      /// </summary>
      public void AfterInvoke(object a_correlationState)
      {
        ((IDisposable)a_correlationState).Dispose();
      }
    }
  }
}
