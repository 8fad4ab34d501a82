/*
 * Filters the schema operations of an input mapping and collects a localized error for each one it
 * drops. It drops operations whose type is not in the allowed set, clone-renames of the root, and
 * operations whose path lies outside the given root. It also drops non-add, non-rename operations
 * aimed at a path that already exists in the outer schema or was renamed by the input operations.
 * The survivors are returned with renames moved first, plus an extra error when that move changed
 * their order.
 */
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Core.Analysis;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings;

public static class InputMappingValidator
{
    private static readonly HashSet<Type> ValidOperations = new HashSet<Type>
    {
        typeof(AddSchemaElementOperation),
        typeof(AnnotationSetOperation),
        typeof(ResolveFieldValueOperation),
        typeof(CloneRenameSelectOperation)
    };

    public static InfoData<IReadOnlyList<SimpleSchemaOperation>> Validate(IReadOnlyList<SimpleSchemaOperation> operations, SchemaPath root, RecordSpec outerSchema)
    {
        // A clone-rename whose path is the root counts as unsupported, even though its type is in
        // the allowed set.
        HashSet<SimpleSchemaOperation> invalidOperations = operations.Where(i => IsRootRenamingOperation(i) || !ValidOperations.Contains(i.GetType())).ToHashSet();
        List<SimpleSchemaOperation> remaining = operations.Where(i => !invalidOperations.Contains(i)).ToList();
        HashSet<SimpleSchemaOperation> invalidPathOperations = remaining.Where(i => !i.SchemaPath.StartsWith(root)).ToHashSet();
        List<SimpleSchemaOperation> valids = remaining.Where(i => !invalidPathOperations.Contains(i)).ToList();

        PathTracker inputRenames = operations.ToPathTracker();
        // Renames are tracked over the full input list, including dropped operations, so a
        // rejected rename still marks its path as renamed.
        HashSet<SimpleSchemaOperation> invalidTargets = valids.Where(i => i is not AddSchemaElementOperation && i is not CloneRenameSelectOperation).Where(i => outerSchema.TryResolveElement(i.SchemaPath) != null || inputRenames.FindPathData(i.SchemaPath.ToString()).WasRenamed).ToHashSet();
        valids = valids.Where(i => !invalidTargets.Contains(i)).ToList();

        // Errors are grouped in a fixed order: outside-input first, then existing-item, then
        // unsupported.
        List<string> errors = invalidPathOperations.Select(i => Lang.MappingPathOperationOutisdeInput.Replace("%operation%", i.ToString())).Concat(invalidTargets.Select(i => Lang.MappingPathOperationExistingItem.Replace("%operation%", i.ToString()))).Concat(invalidOperations.Select(i => Lang.MappingPathOperationNotSupportedInput.Replace("%operation%", i.ToString()))).ToList();

        // Stable reordering, for example [Annotation A, Rename R] becomes [R, A], which differs
        // from the input order and so adds the renames-first error.
        List<SimpleSchemaOperation> renameOnlyOperations = valids.OfType<CloneRenameSelectOperation>().Concat(valids.Where(i => i is not CloneRenameSelectOperation)).ToList();
        if (!renameOnlyOperations.SequenceEqual(valids))
            errors.Add(Lang.MappingPathRenamesFirst);

        return new(renameOnlyOperations, errors);
    }

    private static bool IsRootRenamingOperation(SimpleSchemaOperation operation) => operation is CloneRenameSelectOperation && operation.SchemaPath.IsRoot;
}
