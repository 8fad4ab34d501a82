using System.Runtime.CompilerServices;

// The workflow host builds its runtime from the services' internal types (runtime, create services, handlers).
[assembly: InternalsVisibleTo("RentaRel.BusinessPlatform.Workflow.Host")]
[assembly: InternalsVisibleTo("RentaRel.Tests")]
