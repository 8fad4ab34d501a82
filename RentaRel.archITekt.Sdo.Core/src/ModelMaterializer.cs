/*
 * Turns a DTO or a model type into a live transformation model by finding its one matching
 * definition in the type registry and letting that definition build the model with the shared
 * resolver.
 */
using System;
using System.Linq;
using RentaRel.archITekt.Sdo.Core.Transformations;

namespace RentaRel.archITekt.Sdo.Core
{
    public class ModelMaterializer
    {
        private readonly SdoTypeRegistry _registry;
        private readonly ISdoResolver _resolver;

        public ModelMaterializer(SdoTypeRegistry registry, ISdoResolver resolver)
        {
            _registry = registry;
            _resolver = resolver;
        }

        public SdoTransformBase Materialize(object dto)
        {
            if (dto == null) throw new ArgumentNullException(nameof(dto));
            // Matching is by exact runtime type, so a subclass of a registered DTO type does not
            // match; Single throws InvalidOperationException when no definition, or more than one,
            // matches.
            return _registry.All.Single(i => i.DtoType == dto.GetType()).LoadModelFromDto(dto, _resolver);
        }

        public SdoTransformBase MaterializeEmpty(Type modelType)
        {
            // Same matching rule as Materialize, keyed on the model type instead of the DTO type.
            return _registry.All.Single(i => i.ModelType == modelType).LoadEmptyModel(_resolver);
        }
    }
}
