using RentaRel.VersionServer.Integration;

namespace RentaRel.archITekt.Core.VersionServer {
  /// <summary>
  /// The version server rights of a program that only reads versions (e.g. the document services host).
  /// No member of it is called yet.
  /// </summary>
  public class ReadOnlyRightsService : IVersionServerRightsService {
  }
}
