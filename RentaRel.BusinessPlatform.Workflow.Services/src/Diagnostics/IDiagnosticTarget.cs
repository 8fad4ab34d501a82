/*
 * Implemented by components that produce DiagnosticData when asked.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics
{
  public interface IDiagnosticTarget
  {
    DiagnosticData CollectDiagnosticData();
  }
}
