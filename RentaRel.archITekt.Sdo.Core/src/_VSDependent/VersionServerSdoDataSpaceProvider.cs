using System;
using RentaRel.archITekt.Sdo.Api.DataSpaces;
using RentaRel.archITekt.Sdo.Core.DataSpaces;

namespace RentaRel.archITekt.Sdo.Core._VSDependent
{
    /// <summary>
    /// Version Server Data Space provider
    /// </summary>
    public class VersionServerSdoDataSpaceProvider : ISdoDataSpaceProvider
    {
        private readonly ISdoSpaceCatalog _catalog;

        /// <summary>
        /// Initializes a new instance of the <see cref="VersionServerSdoDataSpaceProvider"/> class.
        /// </summary>
        /// <param name="catalog">Catalog of spaces</param>
        /// <exception cref="ArgumentNullException"></exception>
        public VersionServerSdoDataSpaceProvider(ISdoSpaceCatalog catalog)
        {
            _catalog = catalog ?? throw new ArgumentNullException(nameof(catalog));
        }

        /// <summary>
        /// Gets sdo data space from provider directory.
        /// </summary>
        /// <param name="versionServerDirectory">Directory on provider</param>
        /// <returns>Version server data space</returns>
        /// <exception cref="ArgumentException"></exception>
        public ISdoDataSpace GetDataSpace(string versionServerDirectory)
        {
            // Throws rather than returning null when no space is registered for the directory.
            return new SdoDataSpace(_catalog.GetForPath(versionServerDirectory) ?? throw new ArgumentException("Unable to load data space from directory " + versionServerDirectory));
        }

        public string GetDataSpaceName(string path)
        {
            return _catalog.GetDataSpaceName(path);
        }
    }
}
