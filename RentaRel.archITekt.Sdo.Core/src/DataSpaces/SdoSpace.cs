/*
 * Builds a data space from serialized package content. The content is deserialized, its schemas
 * are processed, and the schema of the first output port block is cloned into an internal source
 * together with an expression provider. That source is merged with the aggregate data source and
 * wrapped in a cache to form DataSpace. ReloadContent refreshes the same source in place, so
 * DataSpace keeps its identity.
 */
using System;
using System.Linq;
using System.Threading;
using RentaRel.archITekt.Sdo.Core.Annotations;
using VTS2.Core.Blocks;
using VTS2.Core.Blocks.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class SdoSpace : IDisposable
    {
        public string Name { get; }
        public IDataSpace DataSpace { get; }

        private readonly DataSpaceSource _source = new DataSpaceSource();

        public SdoSpace(string content, AggregatesDataSource aggregatesDataSource, string name)
        {
            Name = name;
            // The internal source is filled before it is merged into DataSpace.
            ReloadContent(content);
            DataSpace = new CachedDataSpace(new MergedDataSpace(Name, _source, aggregatesDataSource));
        }

        public SdoSpace ReloadContent(string content)
        {
            // Blank content gives a null model, and null package content is then passed on to
            // PackageContext.
            var model = string.IsNullOrWhiteSpace(content) ? null : DataSpaceModel.Deserialize(content);
            var context = PackageContext.Deserialize(model?.PackageContent);

            context.HostContext = HostContext.Instance;

            // Schemas are processed before the root is taken and cloned.
            context.ProcessSchemas(default(CancellationToken), true);
            var root = GetRootRecord(context);
            _source.Refresh(CloneSchema(root), new PackageExpressionGroupProvider(context));

            return this;
        }

        public void Dispose()
        {
        }

        private RecordSpec GetRootRecord(PackageContext context)
        {
            // Without an output port block, the root is an empty record named after the space.
            var outputPort = (OutputPortBlock)context.AllPackageBlocks.FirstOrDefault(x => x is OutputPortBlock);
            if (outputPort == null)
                return new RecordSpec { Name = Name };

            // The cached schema is used only when caching is on and a cached schema exists.
            // Otherwise the computed output schema is wrapped in a new schema.
            var schemaSpec = outputPort.ShouldCacheSchema && outputPort.CachedSchema != null
                ? outputPort.CachedSchema
                : outputPort.Output_GetRecordSchema()?.WrapInNewSchema();
            if (schemaSpec == null)
                throw new InvalidOperationException("Sdo space schema missing.");
            var rootRecord = schemaSpec.RootRecord;
            // The root is renamed to the space name and detached from its schema before it is
            // cloned.
            rootRecord.Name = Name;
            schemaSpec.RootRecord = null;
            return rootRecord;
        }

        private static SchemaSpec CloneSchema(RecordSpec root)
        {
            SchemaSpec cloneSchema = new SchemaSpec();
            RecordSpec cloneRoot = root.Clone(cloneSchema, false, true, false);
            cloneRoot.DropPrototype();
            cloneSchema.RootRecord = cloneRoot;
            return cloneSchema;
        }
    }
}
