namespace RentaRel.BusinessPlatform.Workflow.Services.FormulaBackend
{
  using System;

  /// <summary>
  /// Provides formula data for a set of domains. Callers pick a provider by matching the domain.
  /// </summary>
  public interface IExternalDataProvider
  {
    /// <summary>
    /// Supported domains maps to K_ArchOperations.CODE which are defined for given Operation
    /// </summary>
    string[] SupportedDomains { get; }

    /// <summary>
    /// This method retrieves data from some data source (database, fil, file server, network string etc.
    /// </summary>
    /// <param name="a_domain">Operation CODE mapped from K_ArchOperations</param>
    /// <param name="a_context">The data object which a specific formula method operates on. For example, for Arch objects (architecture items) can be dictionaries (pass object {"Dict:DS1",Code.Value}) etc.</param>
    object GetData(IServiceProvider a_serviceProvider, string a_domain, object a_context);
  }
}
