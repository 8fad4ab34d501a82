/*
 * Resolves a schema path below a mount-point record to a field and collects what an aggregate
 * needs about it: full and relative paths, data type, whether it is mandatory and whether it can
 * repeat.
 */
using System;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core
{
    public class SdoFieldInfo
    {
        public AggregateDataTypeInfo Type { get; set; }
        public SchemaPath FullPath { get; set; }
        public SchemaPath RelativePath { get; set; }
        public bool Multiple { get; set; }

        /// <summary>
        /// Returns either a field with a null message or null with a localized error, so callers
        /// can report the failure instead of catching an exception.
        /// </summary>
        public static (SdoFieldInfo field, string missingError) TryResolve(RecordSpec mountPoint, SchemaPath inputPath)
        {
            var field = mountPoint.TryResolveElement(inputPath);
            // The message shows the full attempted path: the mount point's path from the root,
            // combined with the input path.
            if (field == null) return (null, Lang.SdoSpaceFieldMissing.Replace("%path%", mountPoint.PathFromRoot().Combine(inputPath).ToString()));
            if (!(field is FieldSpec fieldSpec))
            {
                // The path resolved, but to a record rather than a field, and only fields can
                // become aggregate values.
                return (null, Lang.SdoSpaceFieldPathRequired.Replace("%path%", field.PathFromRoot().ToString()));
            }
            var type = fieldSpec.ToAggregateDataTypeOrNull();
            // The field's schema type has no aggregate data type, so the message names both the
            // path and the type.
            if (type == null) return (null, Lang.SdoSpaceInvalidDataType
                .Replace("%path%", fieldSpec.PathFromRoot().ToString())
                .Replace("%type%", fieldSpec.Type.ToString()));

            // Mandatory and multiplicity depend on the records between the mount point and the
            // field, not only on the field itself.
            var mandatory = SdoSchemaRules.FindIsMandatory(mountPoint, fieldSpec);
            return (new SdoFieldInfo
            {
                FullPath = fieldSpec.PathFromRoot(),
                RelativePath = fieldSpec.PathFrom(mountPoint),
                Type = new AggregateDataTypeInfo(type.Value.Type, mandatory),
                Multiple = SdoSchemaRules.FindMultiplicity(mountPoint, fieldSpec)
            }, null);
        }
    }
}
