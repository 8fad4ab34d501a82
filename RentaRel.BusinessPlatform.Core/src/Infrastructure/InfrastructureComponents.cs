using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.ServicesHost;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Modules;
using RentaRel.Framework;
using RentaRel.Framework.Composition;
using ZeroMQ;

namespace RentaRel.BusinessPlatform.Core.Infrastructure {
  /// <summary>
  /// The kernel of the services host's messaging: one context, the broker the components connect to, the
  /// distributor and the registry of connected components, shared by the whole process. The devices are started
  /// and closed by the environment of the module that uses them.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.Core, PlatformElementType.WorkflowServicesHostBusinessPlatform, ApplicationComponentSource.Kernel)]
  public sealed class ServicesHostInfrastructureComponent : IApplicationComponent {
    private ZmqContext m_context;

    public void Initialize() {
      m_context = ZmqContext.Create();
      ObjectBuilder.RegisterInstance(m_context);
      ObjectBuilder.RegisterType<ServicesHostBroker, ServicesHostBroker>(Scope.Global);
      ObjectBuilder.RegisterType<DistributorDevice, DistributorDevice>(Scope.Global);
      ObjectBuilder.RegisterType<IRegisteredComponentsService, RegisteredComponentsService>(Scope.Global);
    }

    public void TearDown() {
      m_context?.Dispose();
    }
  }

  /// <summary>
  /// The kernel of a component's messaging (worker or client): one context, the broker that connects the process
  /// to the services host, and the sender of its messages. The broker is started and closed by the environment of
  /// the module that uses it.
  /// </summary>
  [PlatformComponentMetadata(PlatformModule.Core, PlatformElementType.WorkflowServicesHostWorkflow | PlatformElementType.WorkflowClient, ApplicationComponentSource.Kernel)]
  public sealed class ComponentInfrastructureComponent : IApplicationComponent {
    private ZmqContext m_context;

    public void Initialize() {
      m_context = ZmqContext.Create();
      ObjectBuilder.RegisterInstance(m_context);
      ObjectBuilder.RegisterType<ComponentBroker, ComponentBroker>(Scope.Global);
      ObjectBuilder.RegisterType<IMessageSender, MessageSender>(Scope.Prototype);
    }

    public void TearDown() {
      m_context?.Dispose();
    }
  }
}
