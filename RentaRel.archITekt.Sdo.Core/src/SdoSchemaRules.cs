/*
 * Works out whether a field is mandatory and whether it can repeat, seen from a mount-point
 * record. Both methods count how many leading path elements the mount point and the field share,
 * then look only at the records between that shared prefix and the field. Those elements are cast
 * to RecordSpec, so they must be records.
 */
using System.Linq;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core
{
    public static class SdoSchemaRules
    {
        public static bool FindMultiplicity(RecordSpec mountPoint, FieldSpec field)
        {
            var left = mountPoint.Path;
            var right = field.Path;
            // Compares names pairwise and stops at the first difference or at the end of the
            // shorter path; the count is the length of the shared prefix.
            var i = left
                .Zip(right, (a, b) => a.Name == b.Name)
                .TakeWhile(same => same)
                .Count();
            // Takes the elements after the prefix, leaving out the field itself. Example: a mount
            // path of two elements and a field path of four sharing both give i = 2 and one
            // record, at position 2.
            var current = right
                .Skip(i)
                .Take(right.Count - i - 1)
                .Cast<RecordSpec>()
                .ToList();
            // The field sits directly under the mount point, so no record between them can make it
            // repeat.
            if (i == right.Count - 1) return false;
            return current
                .Select(j => j.Multiple)
                .Take(current.Count)
                .Any(k => k);
        }

        public static bool FindIsMandatory(RecordSpec mountPoint, FieldSpec field)
        {
            // A field that is not itself mandatory is never mandatory, whatever records lie above
            // it.
            if (!field.Mandatory) return false;
            var left = mountPoint.Path;
            var right = field.Path;
            var i = left
                .Zip(right, (a, b) => a.Name == b.Name)
                .TakeWhile(same => same)
                .Count();
            var current = right
                .Skip(i)
                .Take(right.Count - i - 1)
                .Cast<RecordSpec>()
                .ToList();
            // With no repeating record between mount point and field, the field counts as
            // mandatory only when every such record is mandatory; with none at all, All returns
            // true.
            if (!current.Any(j => j.Multiple))
            {
                return current.All(j => j.Mandatory);
            }

            // Below a repeating record the field counts as mandatory regardless of whether those
            // records are mandatory.
            return true;
        }
    }
}
