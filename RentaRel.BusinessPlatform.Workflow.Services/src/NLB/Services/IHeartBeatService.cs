/*
 * Heartbeat contract: components are registered and unregistered by ComponentInfo, timers are
 * updated by address string, and sending takes separate heartbeat and timeout callbacks.
 */
using System;

using RentaRel.BusinessPlatform.Core.Infrastructure.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
  public interface IHeartBeatService
  {
    void SendHeartbeat(Action<ComponentInfo> a_sendHb, Action<ComponentInfo> a_sendHbTimeout);
    void RegisterComponent(ComponentInfo componentInfo);

    void UnregisterComponent(ComponentInfo componentInfo);

    bool UpdateComponentTimer(string componentAddress);
  }
}
