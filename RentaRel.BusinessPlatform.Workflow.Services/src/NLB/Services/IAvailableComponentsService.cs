/*
 * Component bookkeeping contract: update availability or delete by ComponentInfo, and a
 * parameterless bulk delete of disconnected components.
 */
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
  public interface IAvailableComponentsService
  {
    void DeleteDisconnectedComponents();

    void UpdateComponentAvailability(ComponentInfo componentInfo);
        
    void DeleteComponent(ComponentInfo componentInfo);
  }
}
