/*
 * Annotation that marks a schema element as an SDO item and holds the aggregate id of its parent.
 * A non-blank source name makes the item a source; otherwise it is a transformation item.
 */
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public class ASdoInfo : AnnotationBase
    {
        public AggregateGlobalId? ParentId { get; set; }
        public string SourceName;

        public override string Describe(BaseSchemaObjectF parentSchemaObject)
        {
            return Lang.SdoAnnotationSdoItem;
        }
        
        /// <summary>
        /// IsSource and IsSdoTrans are always opposites. A whitespace-only name counts as blank.
        /// </summary>
        public bool IsSource => !string.IsNullOrWhiteSpace(SourceName);
        public bool IsSdoTrans => string.IsNullOrWhiteSpace(SourceName);
    }
}
