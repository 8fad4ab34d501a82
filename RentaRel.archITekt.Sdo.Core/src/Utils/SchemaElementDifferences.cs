/*
 * Pairs two schema objects of one kind with flags describing how they differ, and stores the first
 * object's path. The non-generic ForSchemaObject lets T be inferred from the arguments.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
    public class SchemaElementDifferences<T> where T : BaseSchemaObject
    {
        public SchemaElementDifferences(T schemaObject, T source, SchemaDiffType differences)
        {
            this.SchemaObject = schemaObject;
            this.Source = source;
            // The path is computed once from the first argument, which therefore must not be null.
            this.Path= schemaObject.PathFromRoot();
            this.Differences = differences;
        }

        public T SchemaObject { get; }
        public T Source { get; }
        public SchemaPath Path { get; }
        public SchemaDiffType Differences { get; }
    }

    public static class SchemaElementDifferences
    {
        public static SchemaElementDifferences<T> ForSchemaObject<T>(T target, T source, SchemaDiffType differences) where T : BaseSchemaObject =>
            new SchemaElementDifferences<T>(target, source, differences);

    }
}
