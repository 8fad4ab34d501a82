/*
 * Registers named IDiagnosticTarget instances and exposes a DiagnosticData property.
 */
namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics
{
  public interface IDiagnosticService
  {
    void RegisterTarget(string targetName, IDiagnosticTarget target);

    DiagnosticData DiagnosticData { get; }
  }
}
