using System;

namespace RentaRel.BusinessPlatform.Core {
  /// <summary>
  /// Elements of the business platform that configurations, services and components are meant
  /// for. The name of a member is the target string the composition stages of
  /// <c>RentaRel.Framework.Composition</c> match on (e.g. <c>PlatformElementType.Server.ToString()</c>);
  /// each element is one bit, so that a metadata attribute can name several elements at once, and a composite
  /// member stands for the elements whose bits it contains.
  /// </summary>
  [Flags]
  public enum PlatformElementType {
    /// <summary>
    /// The services hosting service (RentaRel.ServiceHost).
    /// </summary>
    Server = 0x1,

    /// <summary>
    /// The workflow hosting service (RentaRel.BusinessPlatform.Workflow.Host).
    /// </summary>
    Service = 0x2,

    /// <summary>
    /// A web application of the platform.
    /// </summary>
    Web = 0x4,

    /// <summary>
    /// The console-run process whose load-balanced network client settings are the workflow's: the workflow
    /// hosting service (its own bit, 0x8, names no element).
    /// </summary>
    Console = Service | 0x8,

    /// <summary>
    /// Every member of the workflow load-balanced network, each known by the worker name of its NLBHost section: the
    /// services host, the workflow hosting service and the web applications (its own bit, 0x10, names no element).
    /// </summary>
    Worker = Server | Service | Web | 0x10,

    /// <summary>
    /// The modules' own diagnostics.
    /// </summary>
    Module = 0x20,

    /// <summary>
    /// The services layer of the business platform, hosted by the services host (its own bit, 0x40, names no
    /// element).
    /// </summary>
    ServicesLayer = Server | 0x40,

    /// <summary>
    /// The services host as the hub of the workflow load-balanced network (its own bit, 0x80, names no
    /// element).
    /// </summary>
    WorkflowServicesHostBusinessPlatform = Server | 0x80,

    /// <summary>
    /// The workflow hosting service as a worker of the workflow load-balanced network (its own bit, 0x100, names no
    /// element).
    /// </summary>
    WorkflowServicesHostWorkflow = Service | 0x100,

    /// <summary>
    /// The web applications as clients of the workflow load-balanced network (its own bit, 0x200, names no element).
    /// </summary>
    WorkflowClient = Web | 0x200,

    /// <summary>
    /// The components of the web applications (its own bit, 0x400, names no element).
    /// </summary>
    WebComponent = Web | 0x400,

    /// <summary>
    /// The business platform web site as a portal: its portal-wide settings (web services, control behaviours) are
    /// configured in the web application (its own bit, 0x800, names no element).
    /// </summary>
    Portal = Web | 0x800,

    /// <summary>
    /// The diagnostics of the business data an element reaches.
    /// </summary>
    Data = 0x1000,

    /// <summary>
    /// The application components of the web applications (its own bit, 0x2000, names no element).
    /// </summary>
    ApplicationComponent = Web | 0x2000,

    /// <summary>
    /// Every element of the platform.
    /// </summary>
    Platform = Server | Service | Web | Console | Worker | Module,

  }
}
