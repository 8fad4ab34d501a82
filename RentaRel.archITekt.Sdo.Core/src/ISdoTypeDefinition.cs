/*
 * Describes one SDO type: its model and DTO types and whether it is valid by default. It loads a
 * model empty or from a DTO, saves a model back to a DTO, and builds its runtime factory.
 */
using System;
using RentaRel.archITekt.Sdo.Core.Transformations;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISdoTypeDefinition
{
  Type ModelType { get; }

  Type DtoType { get; }

  bool ValidByDefault { get; }

  SdoTransformBase LoadEmptyModel(ISdoResolver resolver);

  SdoTransformBase LoadModelFromDto(object dto, ISdoResolver resolver);

  ISdoRtFactory BuildRuntimeFactory(ISdoRuntimeResolver resolver);

  object SaveToDto(object model);
}
