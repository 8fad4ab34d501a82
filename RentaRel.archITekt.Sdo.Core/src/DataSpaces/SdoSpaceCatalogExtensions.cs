/*
 * Resolves the data space for a path: the nearest matching dataspace name, or the empty space when
 * nothing matches.
 */
namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public static class SdoSpaceCatalogExtensions
    {
        public static IDataSpace GetForPath(this ISdoSpaceCatalog catalog, string path)
        {
            return catalog.Get(catalog.GetDataSpaceName(path));
        }
    }
}
