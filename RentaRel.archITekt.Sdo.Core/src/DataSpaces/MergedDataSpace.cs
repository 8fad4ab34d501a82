/*
 * Combines a master data space with extra schema sources into one data space. The master's schema
 * is cloned as the base, and the root elements of each further source are inserted into it.
 * Records in the master that carry a record-reference annotation also receive the elements of the
 * record they reference in each source. A schema change in any source is raised again as this
 * space's own SchemaChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class MergedDataSpace : IDataSpace, IDataSpaceSource
    {
        private readonly IDataSpace _masterDataSpace;
        private readonly IReadOnlyList<IDataSpaceSource> _sources;

        public string Name { get; }

        public IExpressionGroupProvider ExpressionProvider => _masterDataSpace.ExpressionProvider;

        public MergedDataSpace(string name, IDataSpace masterDataSpace, params IDataSpaceSource[] sources) 
            : this(name, masterDataSpace, sources.AsEnumerable())
        {
        }

        public MergedDataSpace(string name, IDataSpace masterDataSpace, IEnumerable<IDataSpaceSource> sources)
        {
            _masterDataSpace = masterDataSpace;
            Name = name;
            // The master is always first. Distinct drops a source passed twice, so no source is
            // merged or subscribed twice.
            _sources = new IDataSpaceSource[] {masterDataSpace}.Concat(sources).Distinct().ToList();

            foreach (var i in _sources)
                i.SchemaChanged += OnSourceChanged;
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            SchemaChanged?.Invoke(this, EventArgs.Empty);
        }

        public SchemaSpec LoadSchema()
        {
            var result = _sources.First().LoadSchema().Clone();

            // Reference annotations are collected from the master clone before any merging, so
            // records added by other sources are not scanned for references.
            var aas = result.RootRecord.Records()
                .Select(r => r.GetAAnnotation<ARecordRef>())
                .Where(a => a != null).ToList();

            foreach (var other in _sources.Skip(1).Select(i => i.LoadSchema()))
            {
                result.RootRecord.InsertElementsFrom(other.RootRecord);
                // A target is resolved by its path in the merged result and a source by the
                // referenced path in the other schema. Pairs where either side fails to resolve
                // are skipped.
                foreach (var i in aas.Select(aa => new
                {
                    Target = result.RootRecord.TryResolveElement(aa.ParentSchemaObj.PathFromRoot()) as RecordSpec,
                    Source = other.RootRecord.TryResolveElement(new SchemaPath(aa.A.Refs)) as RecordSpec
                }).Where(a => a.Target != null && a.Source != null).ToList())
                {
                    i.Target.InsertElementsFrom(i.Source);
                }
            }

            return result;
        }

        public event EventHandler SchemaChanged;
    }
}
