/*
 * Holds the result of comparing two record trees and turns it into localized messages.
 * ErrsToString yields lazily in a fixed order: missing fields, missing records, record
 * differences, then field differences. Each flag set on a difference gives its own message, so one
 * element can produce several lines. Every message comes from a Lang template whose placeholders
 * are replaced by path or type text.
 */
using System;
using System.Collections.Generic;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
    /// <summary>
    /// All four collections must be set before ErrsToString is enumerated, because a null
    /// collection throws as soon as its loop is reached.
    /// </summary>
    public class SchemaDiff
    {
        public IReadOnlyCollection<SchemaPath> MissingRecordsInTarget { get; set; }
        public IReadOnlyCollection<SchemaPath> MissingFieldsInTarget { get; set; }
        public IReadOnlyCollection<SchemaElementDifferences<RecordSpec>> RecordsDifferences { get; set; }
        public IReadOnlyCollection<SchemaElementDifferences<FieldSpec>> FieldsDifferences { get; set; }


        /// <summary>
        /// The sequence is deferred, so the collections are read only when it is iterated, not when
        /// this method is called.
        /// </summary>
        public IEnumerable<string> ErrsToString()
        {
            foreach(var missingField in this.MissingFieldsInTarget)
            {
                yield return Lang.SchemaDiffMissingField.Replace("%field%", missingField.ToString());
            }
            foreach (var missingRecord in this.MissingRecordsInTarget)
            {
                yield return Lang.SchemaDiffMissingRecord.Replace("%record%", missingRecord.ToString());
            }
            foreach (var recordDiff in this.RecordsDifferences)
            {
                // HasFlag tests each bit on its own, so a record with both MandatoryMissing and
                // MultiplicityDifferent set yields two messages.
                if (recordDiff.Differences.HasFlag(SchemaDiffType.MandatoryMissing))
                {
                    yield return Lang.SchemaDiffRecordMandatorityMissing.Replace("%path%", recordDiff.Path.ToString());
                }
                if (recordDiff.Differences.HasFlag(SchemaDiffType.MultiplicityDifferent))
                {
                    yield return Lang.SchemaDiffInvalidMultiplicity.Replace("%path%", recordDiff.Path.ToString());

                }
            }
            foreach (var fieldDiff in this.FieldsDifferences)
            {
                if (fieldDiff.Differences.HasFlag(SchemaDiffType.MandatoryMissing))
                {
                    yield return Lang.SchemaDiffFieldMandatorityMissing.Replace("%path%", fieldDiff.Path.ToString());
                }
                // DiffFields sets MandatoryMismatch under the same condition as MandatoryMissing,
                // so a field that has one of these flags produces both messages.
                if (fieldDiff.Differences.HasFlag(SchemaDiffType.MandatoryMismatch))
                {
                    yield return Lang.SchemaDiffFieldMandatorityMismatch.Replace("%path%", fieldDiff.Path.ToString());
                }
                if (fieldDiff.Differences.HasFlag(SchemaDiffType.TypeMismatch))
                {
                    // %expected% is filled from the Type of SchemaObject and %actual% from the
                    // Type of Source, each through ToString.
                    yield return Lang.SchemaDiffFieldTypeMismatch.Replace("%path%", fieldDiff.Path.ToString())
                        .Replace("%expected%", fieldDiff.SchemaObject.Type.ToString())
                        .Replace("%actual%", fieldDiff.Source.Type.ToString());
                }
            }
        }
    }
}
