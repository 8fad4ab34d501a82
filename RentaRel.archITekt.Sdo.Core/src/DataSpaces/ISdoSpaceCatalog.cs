/*
 * Looks up data spaces by name and maps a path to a data-space name or to a nullable count.
 */
namespace RentaRel.archITekt.Sdo.Core.DataSpaces;

public interface ISdoSpaceCatalog
{
  bool HasDataSpace(string dataSpaceName);

  IDataSpace Get(string dataSpaceName);

  string GetDataSpaceName(string path);

  int? GetDataSpacesCount(string path);
}
