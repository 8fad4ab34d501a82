using System;

namespace RentaRel.BusinessPlatform.Common.CommandFramework {
  public enum CommandExecutionType {
    Undoable,
    NotUndoable
  }

  /// <summary>
  /// A command that is executed once and reports it.
  /// </summary>
  public interface ICommand : IDisposable {
    event EventHandler CommandExecuted;

    CommandExecutionType ExecutionType { get; }

    void Execute();

    void Undo();
  }
}
