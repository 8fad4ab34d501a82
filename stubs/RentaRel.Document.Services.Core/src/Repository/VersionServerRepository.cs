// Stands in for the engine's version-server repository: templates and schemas are versions of the
// version server, found by their full path (e.g. /Templates/Letter.docx).
using System;
using System.Linq;
using RentaRel.Document.Services.Core.Exceptions;
using RentaRel.VersionServer;
using RentaRel.VersionServer.Query.Filtering;

namespace RentaRel.Document.Services.Core.Repository
{
    /// <summary>
    /// Reads the valid content of templates and schemas from the version server.
    /// </summary>
    public class VersionServerRepository : IRepository, ISchemaRepository
    {
        private readonly IVersionServerBrowser _browser;
        private readonly IVersionServerService _versionServer;

        public VersionServerRepository(IVersionServerBrowser browser, IVersionServerService versionServer)
        {
            _browser = browser;
            _versionServer = versionServer;
        }

        public byte[] GetTemplate(string templatePath)
        {
            return _versionServer.GetValidContent<byte[]>(Find(templatePath).Id);
        }

        public string GetSchemaXml(string schemaPath)
        {
            if (string.IsNullOrEmpty(schemaPath))
                return string.Empty;
            return _versionServer.GetValidContent<string>(Find(schemaPath).Id);
        }

        private VersionInfo Find(string path)
        {
            var version = _browser.GetVersions(new FullPathFilter(path)).FirstOrDefault();
            if (version == null)
                throw new RepositoryItemNotFoundException(path);
            return version;
        }

        /// <summary>
        /// Matches the version at a full path, with or without the leading slash and with either slash.
        /// </summary>
        private sealed class FullPathFilter : Filter
        {
            private readonly string _fullPath;

            public FullPathFilter(string fullPath)
            {
                _fullPath = Normalize(fullPath);
            }

            public override bool IsMatch(VersionInfo version)
            {
                return string.Equals(Normalize(version.FullPath), _fullPath, StringComparison.OrdinalIgnoreCase);
            }

            private static string Normalize(string path)
            {
                return "/" + path.Replace('\\', '/').TrimStart('/');
            }
        }
    }
}
