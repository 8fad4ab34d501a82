using System;

namespace RentaRel.BusinessPlatform.Common.ActionFramework
{
  /// <summary>
  /// An action that can call off its own run (e.g. the user declined it); a composite action stops there.
  /// </summary>
  public interface ICancelableAction
  {
    event EventHandler CanceledExecution;
  }
}
