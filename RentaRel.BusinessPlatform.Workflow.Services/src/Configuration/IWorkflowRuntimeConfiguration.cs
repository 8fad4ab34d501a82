namespace RentaRel.BusinessPlatform.Workflow.Services.Configuration
{
  using RentaRel.Framework.Composition.Configuration;

  /// <summary>
  /// To jest konfiguracja when mamy maszyny klienckie i jeden runtime, ktory robi wszystko
  /// </summary>
  public interface IWorkflowRuntimeConfiguration : IApplicationConfiguration
  {
    /// <summary>
    /// Maksymalna liczba workflow do uruchomienia.
    /// </summary>
    int MaxWorkflows { get; }

    /// <summary>
    /// Maksymalna ilość instancji załadowanych do pamięci.
    /// </summary>
    int MaxLoadedWorkflows { get; }
  }
}
