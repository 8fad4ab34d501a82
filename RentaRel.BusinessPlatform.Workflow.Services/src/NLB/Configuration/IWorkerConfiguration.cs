/*
 * Application configuration for a worker, adding only a read-only WorkerName.
 */
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Configuration
{
  public interface IWorkerConfiguration : IApplicationConfiguration
  {
    string WorkerName { get; }
  }
}
