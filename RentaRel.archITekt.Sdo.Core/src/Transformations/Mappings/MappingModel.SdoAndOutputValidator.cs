/*
 * Builds a mapping model and validates its output-side schema operations. MappingSdo wires a
 * MappingModel to the resolver's description source, space catalog, mappings and data interaction.
 * It saves the model's input and output mappings and mapped aggregate back into a MappingData, and
 * creates the runtime factory. OutputMappingValidator passes operations through successive filters
 * (allowed type, target inside the output, field-only additions, no type changes), collecting one
 * message per rejected operation. It then reorders the survivors so clone-rename-select operations
 * run first and deletions last.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.Annotations;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Utils;
using VTS2.Base;
using VTS2.Base.Data;
using VTS2.Base.Data.Map.Operations;

namespace RentaRel.archITekt.Sdo.Core.Transformations.Mappings
{
    public class MappingSdo : SdoTypeDefinition<Core.Data.MappingData, MappingModel, MappingRuntimeFactory>
    {
        public override MappingModel LoadEmptyModel(ISdoResolver resolver)
        {
            // An empty model is built the same way as a loaded one, with a null DTO passed through
            // to MappingModel.
            return LoadModelFromDto(null, resolver);
        }

        public override MappingModel LoadModelFromDto(Core.Data.MappingData dto, ISdoResolver resolver)
        {
            return new MappingModel(resolver.DescriptionSource, resolver.SpaceCatalog, resolver.Mappings, resolver.DataInteraction, dto);
        }

        public override Core.Data.MappingData SaveToDto(MappingModel model)
        {
            // When no aggregate is mapped, both InputAggregate and InputDataSpace are saved as
            // null.
            return new Core.Data.MappingData
            {
                Input = model.InputMappings.ToList(),
                Output = model.OutputMappings.ToList(),
                InputAggregate = model.MappedAggregate?.FullPath,
                InputDataSpace = model.MappedAggregate?.DataSpace,
            };
        }

        public override MappingRuntimeFactory BuildRuntimeFactory(ISdoRuntimeResolver resolver)
        {
            return new MappingRuntimeFactory(resolver.Mappings, resolver.MapInPlace, resolver.RuntimeBuilder);
        }
    }

    /// <summary>
    /// Validation applied to output mappings.
    /// </summary>
    public static class OutputMappingValidator
    {
        /// <summary>
        /// Operations are matched by exact runtime type via GetType(), so a subclass of a listed
        /// type is not accepted.
        /// </summary>
        private static readonly HashSet<System.Type> ValidOperations = new HashSet<System.Type>()
        {
            typeof(AddSchemaElementOperation),
            typeof(DeleteSchemaElementOperation),
            typeof(AnnotationSetOperation),
            typeof(CloneRenameSelectOperation),
            typeof(ResolveFieldValueOperation)
        };

        /// <summary>
        /// Returns the surviving operations in execution order together with every rejection
        /// message; an empty input yields an empty list and no messages.
        /// </summary>
        public static InfoData<IReadOnlyList<SimpleSchemaOperation>> Validate(
            IReadOnlyList<SimpleSchemaOperation> operations,
            SchemaPath rootPath,
            RecordSpec outerSchema)
        {
            var invalidOperations = operations
                .Where(i => !ValidOperations.Contains(i.GetType()))
                .ToHashSet();

            var validOperations = operations
                .Where(i => !invalidOperations.Contains(i))
                .ToList();

            // An addition targets a path that does not exist yet, so it is judged by prefix
            // against rootPath; other operations are judged by the element they hit in the outer
            // schema, and a path that does not resolve there is let through.
            var invalidTargets = validOperations
                .Where(i =>
                {
                    if (i is AddSchemaElementOperation add)
                    {
                        return !add.SchemaPath.StartsWith(rootPath);
                    }

                    var existing = outerSchema.TryResolveElement(i.SchemaPath);
                    return existing != null && !existing.HasAnnotation<SdoOutputAnnotation>();
                })
                .ToHashSet();

            var validTargets = validOperations
                .Where(i => !invalidTargets.Contains(i))
                .ToList();

            // Only fields may be added to the output; other additions are rejected.
            var invalidAdditions = validTargets
                .OfType<AddSchemaElementOperation>()
                .Where(i => i.ObjectToAdd is not FieldSpec)
                .ToHashSet();

            var validAdditions = validTargets
                .Where(i => !invalidAdditions.Contains<SimpleSchemaOperation>(i))
                .ToList();

            // Resolving a field value is allowed on output fields only if it keeps the type; any
            // non-null NewType is rejected.
            var invalidTypeChanges = validAdditions
                .OfType<ResolveFieldValueOperation>()
                .Where(i => i.NewType != null)
                .ToHashSet();

            var validTypeChanges = validAdditions
                .Where(i => !invalidTypeChanges.Contains<SimpleSchemaOperation>(i))
                .ToList();

            // Clone-Rename-Select operations go first, deletions last.
            var cloneOperations = validTypeChanges.OfType<CloneRenameSelectOperation>().ToList();
            // Each group keeps its relative order, e.g. [Delete a, Clone b, Add c, Clone d]
            // becomes [Clone b, Clone d, Add c, Delete a].
            var rest = validTypeChanges.Where(i => i is not CloneRenameSelectOperation).ToList();
            var deleteOperations = rest.OfType<DeleteSchemaElementOperation>().ToList();
            var others = rest.Where(i => i is not DeleteSchemaElementOperation && i is not CloneRenameSelectOperation).ToList();

            var mappingOperations = cloneOperations.Concat(others).Concat(deleteOperations).ToList();
            // Messages are grouped by category (unsupported, outside output, type change,
            // non-field addition) rather than in the order the filters ran.
            var messages = invalidOperations
                .Select(i => Lang.MappingPathOperationNotSupportedOutput.Replace("%operation%", i.ToString()))
                .Concat(invalidTargets.Select(i => Lang.MappingPathOperationOutsideOutput.Replace("%operation%", i.ToString())))
                .Concat(invalidTypeChanges.Select(i => Lang.MappingOutputTypeChangeFobidden.Replace("%path%", i.SchemaPath.ToString())))
                .Concat(invalidAdditions.Select(i => Lang.MappingPathOperationNotSupportedAddTarget.Replace("%operation%", i.ToString())))
                .ToList();

            // The order check compares the operations as written, not the reordered list; in the
            // example above the first two are Delete a, Clone b rather than Clone b, Clone d, so
            // the order message is added while the reordered operations are still returned.
            if (!validTypeChanges.Take(cloneOperations.Count).SequenceEqual(cloneOperations))
            {
                messages.Add(Lang.MappingPathOperationsOrder);
            }

            return new InfoData<IReadOnlyList<SimpleSchemaOperation>>(mappingOperations, messages);
        }
    }
}
