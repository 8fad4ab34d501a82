using System;
using System.ServiceModel.Dispatcher;

namespace RentaRel.archITekt.Core.ServiceModel.DynamicContract
{
  /// <summary>
  /// Runs an operation of a contract built at run time for a version of a definition.
  /// </summary>
  public interface IDynamicOperationInvoker : IOperationInvoker
  {
    /// <summary>
    /// Gets or sets the version of the definition the operation runs.
    /// </summary>
    Guid VersionId { get; set; }
  }
}
