/*
 * Environment contract with one parameterless call to start devices and one to stop them.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.WorkerDevices;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
  public interface IEnvironment
  {
    void StartDevices();
    void StopDevices();
  }
}
