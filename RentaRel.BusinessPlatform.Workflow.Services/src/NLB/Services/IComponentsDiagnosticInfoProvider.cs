/*
 * Supplies diagnostic info records for the available components as an IEnumerable.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
  public interface IComponentsDiagnosticInfoProvider
  {
    IEnumerable<ComponentDiagnosticInfo> GetAvailableComponents();
  }
}
