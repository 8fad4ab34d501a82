/*
 * Compares a target record tree with a source tree and builds a SchemaDiff. Both trees are
 * flattened, filtered with recordFilter, and keyed by each record's path relative to its own root.
 * Records present on both sides are compared for mandatory and multiplicity, and their same-named
 * fields for type and mandatory. Source records and fields with no target counterpart are listed
 * as missing, while elements that exist only in the target are not reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
    public static class SchemaDifference
    {
        public static SchemaDiff DiffWith(this RecordSpec target, RecordSpec source, 
            Func<RecordSpec, bool> recordFilter,
            Func<FieldSpec, FieldSpec, bool> fieldFilter)
        {
            // ToDictionary throws if two kept records have the same relative path.
            var targets = target.Flatten()
                .Where(recordFilter)
                .ToDictionary(i => i.PathFrom(target));

            var sources = source.Flatten()
                .Where(recordFilter)
                .ToDictionary(i => i.PathFrom(source));

            // Materialized once because it feeds three queries below, each looking up the matching
            // source by the same key.
            var bothRecordsSet = targets.Where(i => sources.ContainsKey(i.Key)).ToList();
            

            var recordDifferences = bothRecordsSet
                .Select(i => SchemaElementDifferences.ForSchemaObject(i.Value, sources[i.Key], DiffRecords(i.Value, sources[i.Key])))
                .Where(i => i.Differences != SchemaDiffType.None)
                .ToList();

            var fieldDifferences = bothRecordsSet.SelectMany(i => DiffFields(i.Value, sources[i.Key], fieldFilter))
                .Where(i => i.Differences != SchemaDiffType.None)
                .ToList();

            return new SchemaDiff
            {
                MissingRecordsInTarget = sources.Where(i => !targets.ContainsKey(i.Key)).Select(i => i.Value.PathFromRoot()).ToList(),
                MissingFieldsInTarget = bothRecordsSet.SelectMany(i=> MissingFields(i.Value, sources[i.Key], fieldFilter)).ToList(),
                RecordsDifferences = recordDifferences,
                FieldsDifferences = fieldDifferences
            };
        }

        private static IEnumerable<SchemaElementDifferences<FieldSpec>> DiffFields(RecordSpec target, RecordSpec source, 
            Func<FieldSpec, FieldSpec, bool> fieldFilter)
        {
            // fieldFilter runs before the null check, so it receives null as its second argument
            // for source fields absent from the target and must accept that; such fields are then
            // dropped.
            return source.Fields.Where(i => fieldFilter(i, target.Fields[i.Name]) && target.Fields[i.Name] != null)
                .Select(i => SchemaElementDifferences.ForSchemaObject(i, target.Fields[i.Name], DiffFields(target.Fields[i.Name], i)));
        }

        private static SchemaDiffType DiffElements(BaseSchemaObject target, BaseSchemaObject source)
        {
            // Only one direction counts: optional in target and mandatory in source. A mandatory
            // target with an optional source gives None.
            if (!target.Mandatory && source.Mandatory)
                return SchemaDiffType.MandatoryMissing;

            return SchemaDiffType.None;
        }

        private static SchemaDiffType DiffRecords(RecordSpec target, RecordSpec source)
        {
            // Flags are OR-ed, so an optional target with a mandatory source and a different
            // Multiple gives MandatoryMissing | MultiplicityDifferent.
            return DiffElements(target, source) |
                (
                    target.Multiple != source.Multiple ? SchemaDiffType.MultiplicityDifferent : SchemaDiffType.None
                );

        }

        private static SchemaDiffType DiffFields(FieldSpec target, FieldSpec source)
        {
            return DiffElements(target, source) |
                (
                    target.Type.GetType() != source.Type.GetType() ? SchemaDiffType.TypeMismatch : SchemaDiffType.None
                ) |
                (
                    !target.Mandatory && source.Mandatory ? SchemaDiffType.MandatoryMismatch : SchemaDiffType.None
                );
        }


        private static IEnumerable<SchemaPath> MissingFields(RecordSpec target, RecordSpec source, Func<FieldSpec, FieldSpec, bool> fieldFilter)
        {
            // fieldFilter receives null as the target here, the same as DiffFields passes for
            // absent fields.
            return source.Fields.Where(i => target.Fields[i.Name] == null && fieldFilter(i, null)).Select(i => i.PathFromRoot());
        }
    }


    
}
