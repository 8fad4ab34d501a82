/*
 * Fluent helpers that add one or several annotations to a schema object and return that same
 * object, typed as its own class, so further calls can be chained on it.
 */
using System.Collections.Generic;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Annotations
{
    internal static class AnnotationExtensions
    {
        public static T AddAnnotation<T>(this T schemaItem, AnnotationBase annotation) where T : BaseSchemaObject
        {
            schemaItem.AnnotationsAdd(annotation);
            return schemaItem;
        }

        public static T AddAnnotationRange<T>(this T schemaItem, IEnumerable<AnnotationBase> annotations) where T : BaseSchemaObject
        {
            schemaItem.AnnotationsAddRange(annotations);
            return schemaItem;
        }
    }
}
