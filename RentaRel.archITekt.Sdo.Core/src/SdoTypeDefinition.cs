/*
 * Base for typed SDO type definitions: subclasses implement typed loading, saving and
 * runtime-factory building, and the explicit ISdoTypeDefinition members forward untyped interface
 * calls to them, casting DTO and model objects to TDto and TModel.
 */
using System;
using RentaRel.archITekt.Sdo.Core.Transformations;

namespace RentaRel.archITekt.Sdo.Core
{
    public abstract class SdoTypeDefinition<TDto, TModel, TRuntime> : ISdoTypeDefinition
        where TModel : SdoTransformBase
        where TRuntime : ISdoRtFactory
    {
        public abstract TModel LoadEmptyModel(ISdoResolver resolver);

        public abstract TModel LoadModelFromDto(TDto dto, ISdoResolver resolver);

        public virtual bool ValidByDefault => true;
        public abstract TDto SaveToDto(TModel model);
        public abstract TRuntime BuildRuntimeFactory(ISdoRuntimeResolver resolver);
        public Type ModelType => typeof(TModel);
        public Type DtoType => typeof(TDto);

        SdoTransformBase ISdoTypeDefinition.LoadEmptyModel(ISdoResolver resolver)
        {
            return this.LoadEmptyModel(resolver);
        }

        /// <summary>
        /// The cast throws InvalidCastException when dto is not a TDto; when TDto is a reference
        /// type, a null dto passes through to the typed overload.
        /// </summary>
        SdoTransformBase ISdoTypeDefinition.LoadModelFromDto(object dto, ISdoResolver resolver)
        {
            return this.LoadModelFromDto((TDto)dto, resolver);
        }

        ISdoRtFactory ISdoTypeDefinition.BuildRuntimeFactory(ISdoRuntimeResolver resolver)
        {
            return this.BuildRuntimeFactory(resolver);
        }

        object ISdoTypeDefinition.SaveToDto(object model)
        {
            return this.SaveToDto((TModel)model);
        }
    }
}
