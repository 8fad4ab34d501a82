using System;

namespace RentaRel.BusinessPlatform.ModelDesignerPlugin.Helpers
{
  /// <summary>
  /// The process's modeler: made on first use over the platform's version server.
  /// </summary>
  public static class ModelerHelper
  {
    private static readonly Lazy<ModelerFacade> Sm_instance = new Lazy<ModelerFacade>(() => new ModelerFacade());

    public static ModelerFacade GetModelerFacadeInstance() => Sm_instance.Value;
  }
}
