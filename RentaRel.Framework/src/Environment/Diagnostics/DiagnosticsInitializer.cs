/*
 * Loads every IDiagnosableFactory instance from ObjectBuilder into the shared Diagnoser, hooks a
 * DIAG command handler and runs a default-level diagnosis at startup. InitAndSet keeps the results
 * for IsDiagnosedOk, while the static Init discards them.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Environment.Configuration;


namespace RentaRel.Framework.Environment.Diagnostics
{
  public class DiagnosticsInitializer
  {
    private static IEnumerable<DiagnosticResult> Sm_diagnosticList;

    private static DiagnoseRunner Sm_diagnoseRunner;

    public bool IsDiagnosedOk
    {
      get
      {
        // True when no result has Error status; an empty list counts as OK.
        return Sm_diagnosticList.All(diag => diag.Status != DiagnosticStatus.Error);
      }
    }

    public void InitAndSet()
    {
      Sm_diagnosticList = null;

      InitializeDiagnoser();

      EnvNode.Default.CommandHandlers += DefaultOnCommandHandlers;
      Sm_diagnosticList = Sm_diagnoseRunner.RunDiagnose();
    }

    public static void Init()
    {
      InitializeDiagnoser();

      EnvNode.Default.CommandHandlers += DefaultOnCommandHandlers;
      Sm_diagnoseRunner.RunDiagnose();
    }

    private static bool DefaultOnCommandHandlers(EnvNode a_sender, EnvNode.CmdEventArgs eventArgs)
    {
      string command = eventArgs.Command;
      if (!command.StartsWith("DIAG", System.StringComparison.OrdinalIgnoreCase))
      {
        return false;
      }

      string strDiagnoseLevel = command.Substring("DIAG".Length).Trim();

      int diagnoseLevel;
      // "DIAG 20" or "DIAG full" runs at that level without keeping the results. A bare "DIAG" or
      // an unknown suffix runs the default level and replaces the stored list.
      if (DiagnosticLevel.TryParse(strDiagnoseLevel, out diagnoseLevel))
      {
        Sm_diagnoseRunner.RunDiagnose(diagnoseLevel);
        return true;
      }
      
      Sm_diagnosticList = Sm_diagnoseRunner.RunDiagnose();
      return true;
    }

    static void InitializeDiagnoser()
    {
      Diagnoser diagnoser = Diagnoser.Default;
      var diagnosableFactories = ObjectBuilder.GetAllInstances<IDiagnosableFactory>();
      diagnoser.AddFactories(diagnosableFactories);
      Sm_diagnoseRunner = new DiagnoseRunner(diagnoser); 
    }
  }
}
