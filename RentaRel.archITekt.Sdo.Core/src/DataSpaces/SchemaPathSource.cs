/*
 * Keeps a sorted list of schema element paths from a data space source. The list is rebuilt
 * whenever the source's schema changes, and DataSpaceChanged is then raised so listeners can
 * re-read LoadPaths. Dispose detaches from the source's event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class SchemaPathSource : IDisposable
    {
        private readonly IDataSpaceSource _source;
        private IReadOnlyList<SchemaPath> _paths;

        public SchemaPathSource(IDataSpaceSource source)
        {
            _source = source;
            _source.SchemaChanged += OnSchemaChanged;
            _paths = LoadFromSchema();
        }

        private void OnSchemaChanged(object sender, EventArgs e)
        {
            // The list is replaced before the event fires, so handlers already see the new paths.
            _paths = LoadFromSchema();
            DataSpaceChanged?.Invoke(this, EventArgs.Empty);
        }

        private List<SchemaPath> LoadFromSchema()
        {
            // Error elements are excluded and each path is normalized by WithoutPrefferRecord.
            // Ordering by string form keeps the list order stable between reloads.
            return _source.LoadSchema().Flatten()
                .Where(i => !i.IsErrorBso)
                .Select(i => i.PathFromRoot().WithoutPrefferRecord())
                .OrderBy(i => i.ToString())
                .ToList();
        }

        public IReadOnlyList<VTS2.Base.Data.SchemaPath> LoadPaths() => _paths;

        public void Dispose()
        {
            _source.SchemaChanged -= OnSchemaChanged;
        }

        public event EventHandler<EventArgs> DataSpaceChanged;
    }
}
