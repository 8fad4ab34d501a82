/*
 * Base for runtime factories bound to one DTO type. The untyped ISdoRtFactory members cast the
 * incoming DTO to TDto and pass it on to the typed abstract members. ComponentType reports TDto.
 */
using System;
using System.Collections.Generic;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;

namespace RentaRel.archITekt.Sdo.Core
{
    public abstract class SdoRtFactory<TDto> : ISdoRtFactory
    {
        public abstract ISdoRunner CreateRunner(TDto dto, SdoRunnerContext context);

        public abstract InfoData<IEnumerable<IAggregateData>> LoadValid(
            TDto dto,
            ISdoMetaContext meta,
            ILoadContext context);

        /// <summary>
        /// The DTO is taken from the context and passed alongside it; a DTO of another type throws
        /// InvalidCastException.
        /// </summary>
        ISdoRunner ISdoRtFactory.CreateRunner(SdoRunnerContext context) => CreateRunner((TDto) context.Dto, context);

        InfoData<IEnumerable<IAggregateData>> ISdoRtFactory.LoadValid(
            object dto,
            ISdoMetaContext meta,
            ILoadContext context) => LoadValid((TDto) dto, meta, context);

        public Type ComponentType => typeof(TDto);

        public abstract bool HandlesMultiRecords { get; }
    }
}
