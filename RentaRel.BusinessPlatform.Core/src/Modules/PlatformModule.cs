namespace RentaRel.BusinessPlatform.Core.Modules {
  /// <summary>
  /// The modules of the business platform; a module's name is the name of its application component, which other
  /// components name as their dependency.
  /// </summary>
  public enum PlatformModule {
    /// <summary>The platform kernel: infrastructure (messaging) of every element.</summary>
    Core,

    /// <summary>The workflow runtime and its load-balanced network.</summary>
    Workflow,

    /// <summary>The server side services of the workflow module.</summary>
    WorkflowServices,

    /// <summary>The platform's shared business services (users, security).</summary>
    Guts,

    /// <summary>The menu of the business platform web site.</summary>
    MenuWeb,

    /// <summary>The VTS2 transformation engine in the business platform web site.</summary>
    Vts,

    /// <summary>The transformation services plug-in.</summary>
    TransformationServices,

    /// <summary>The business services of the applications.</summary>
    BusinessServices,

    /// <summary>The core of a hosted application.</summary>
    ApplicationCore,

    /// <summary>The applications hosted on the platform.</summary>
    Applications,

    /// <summary>The business platform web site's lists.</summary>
    BusinessPlatform,

    /// <summary>The service contract of the lists.</summary>
    ListsServiceContract,

    /// <summary>The common web layer of the business platform web site.</summary>
    CommonWeb,

    /// <summary>The forms of the business platform web site.</summary>
    FormsWeb,

    /// <summary>The platform's controls.</summary>
    Controls,

    /// <summary>The business data access (data module).</summary>
    DataAccess,

    /// <summary>The dictionaries.</summary>
    Dictionaries
  }
}
