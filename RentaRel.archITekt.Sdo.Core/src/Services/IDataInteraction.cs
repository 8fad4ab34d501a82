/*
 * Abstracts the UI services that core code calls. These cover formula editing with a completion
 * callback, dependency map and schema display, opening files by path or Guid, directory selection,
 * and messages, warnings and confirmations. They also include editing aggregate info and
 * dispatching actions.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using RentaRel.archITekt.Sdo.Core.DecisionTable;
using RentaRel.archITekt.Sdo.Core.Dependencies;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Services;

public interface IDataInteraction
{
  /// <summary>
  /// context is optional and defaults to null; the returned IEditFormulaContext lets the caller
  /// switch the root, resume or flush the edit.
  /// </summary>
  IEditFormulaContext EditFormula(FormulaData data, Action<string> onComplete, FormulaSchemaContext context = null);

  void CancelOngoingEdit();

  void ShowDependencyMap(SdoNodeDescription map);

  /// <summary>
  /// neighborhood is optional and defaults to null.
  /// </summary>
  void ShowDependencyMaps(IReadOnlyCollection<SdoNodeDescription> maps, IReadOnlyCollection<SdoNodeDescription> neighborhood = null);

  Task OpenFile(string file, CancellationToken token);

  string SelectDirectoryOrNull();

  /// <summary>
  /// Overload that opens a file by Guid instead of by path.
  /// </summary>
  Task OpenFile(Guid id, CancellationToken token);

  void ShowMessage(string message);

  void ShowWarning(string message, string title);

  void DisplaySchema(string name);

  void DisplayFormula(string dataSpace, string formula, string startPath, Action<string> changed);

  void ShowSchema(SchemaSpec schema = null);

  void EditAggregateInfo(DecisionKey selectedKey, bool canEdit);

  void Dispatch(Action action);

  bool GetConfirmation(string message);
}
