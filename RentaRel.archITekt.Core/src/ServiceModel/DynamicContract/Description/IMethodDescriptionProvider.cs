using System.Collections.Generic;
using RentaRel.VersionServer;

namespace RentaRel.archITekt.Core.ServiceModel.DynamicContract.Description
{
  /// <summary>
  /// Describes the operations a version of a definition offers, by operation key.
  /// </summary>
  public interface IMethodDescriptionProvider
  {
    IDictionary<string, MethodDescription> GetMethodsForVersion(VersionInfo a_info);
  }
}
