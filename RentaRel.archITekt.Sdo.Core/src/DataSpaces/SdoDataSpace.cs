/*
 * Adapts a data space to the SDO API: it holds the loaded schema, exposes its root as an SDO
 * record wrapper and resolves paths to record wrappers. A schema change in the underlying space
 * reloads the schema before Changed is raised.
 */
using System;
using RentaRel.archITekt.Sdo.Api.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Transformations.External;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class SdoDataSpace : ISdoDataSpace
    {
        private readonly IDataSpace _dataSpace;
        private SchemaSpec _schemaSpec;

        public SdoDataSpace(IDataSpace dataSpace)
        {
            _dataSpace = dataSpace ?? throw new ArgumentNullException(nameof(dataSpace));
            
            // The schema is loaded before subscribing, so RootRecord is set when the constructor
            // returns. RootRecord stays null if the loaded schema or its root is null.
            RefreshSchema();

            _dataSpace.SchemaChanged += DataSpaceOnSchemaChanged;
        }

        private void DataSpaceOnSchemaChanged(object sender, EventArgs args)
        {
            OnChanged();
        }

        public string Name => _dataSpace.Name;

        public ISdoSchemaRecord RootRecord { get; private set; }
        public ISdoSchemaElement Resolve(ISdoSchemaPath path)
        {
            // The path must be an SdoSchemaPath. Only records resolve; fields, unresolved paths
            // and a missing schema all give null.
            var resolved = _schemaSpec?.RootRecord?.TryResolveElement(((SdoSchemaPath)path).SchemaPath) as RecordSpec;
            return resolved == null ? null : new SdoSchemaRecord(resolved);
        }

        public event EventHandler Changed;

        protected void OnChanged()
        {
            RefreshSchema();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void RefreshSchema()
        {
            _schemaSpec = _dataSpace.LoadSchema();
            RootRecord = _schemaSpec?.RootRecord != null ? new SdoSchemaRecord(_schemaSpec.RootRecord) : null;
        }
    }
}
