// Stands in for RentaRel.VersionServer.IVersionServerContent, the version server's read access to valid content.
using System;

namespace RentaRel.VersionServer {
  public partial interface IVersionServerContent {
    T GetValidContent<T>(VersionId a_versionId);

    T GetValidContent<T>(Guid a_versionId);
  }
}
