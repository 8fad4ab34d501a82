/*
 * Builds a schema field from an aggregate output description and tags it with an SDO annotation
 * that holds the parent aggregate id.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public static class SchemaExtensions
    {
        public static FieldSpec ToField(this AggregateOutputDescription outputDescription, AggregateGlobalId parentId)
        {
            FieldSpec field = new FieldSpec()
            {
                Name = outputDescription.Name,
                Type = VtsTypes.FromAggregateDataTypeOrNull(outputDescription.OutputDataType.Type) ?? new Vts2String(),
                Mandatory = outputDescription.OutputDataType.Mandatory,
            }.AddAnnotation(new ASdoInfo() { ParentId = parentId });

            // A description annotation is added only when the description is non-empty.
            return string.IsNullOrEmpty(outputDescription.Description)
                ? field
                : field.AddAnnotation(new ADescription(outputDescription.Description));
        }
    }
}
