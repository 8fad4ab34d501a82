/*
 * Handle for an ongoing formula edit returned by IDataInteraction.EditFormula; it can switch the
 * root, resume or flush.
 */
namespace RentaRel.archITekt.Sdo.Core.Services;

public interface IEditFormulaContext
{
  void SwitchRoot(string newRoot);

  void Resume();

  void Flush();
}
