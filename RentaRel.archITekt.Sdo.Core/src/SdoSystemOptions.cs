/*
 * Holds the inputs for SdoSystem.Create: a required file provider factory and sdo type
 * definitions, plus optional hooks that default to null-object or empty values so Create can use
 * them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using RentaRel.archITekt.Sdo.Api.Runtime;
using RentaRel.archITekt.Sdo.Core.DataSpaces;
using RentaRel.archITekt.Sdo.Core.Services;

namespace RentaRel.archITekt.Sdo.Core;

public class SdoSystemOptions
{
    public SdoSystemOptions(FileProviderFactory files, IEnumerable<ISdoTypeDefinition> sdoTypes)
    {
        Files = files ?? throw new System.ArgumentNullException(nameof(files));
        // The type definitions are copied into an array, so later changes to the passed sequence
        // do not affect the options; an empty sequence throws ArgumentException.
        SdoTypes = (sdoTypes ?? throw new System.ArgumentNullException(nameof(sdoTypes))).ToArray();
        if (SdoTypes.Count < 1)
        {
            throw new System.ArgumentException("At least one sdo type is required.");
        }
    }

    public IReadOnlyCollection<ISdoTypeDefinition> SdoTypes { get; }

    public FileProviderFactory Files { get; }

    /// <summary>
    /// Receives the stage-zero resolver from Create, which carries only the dependency map, formula
    /// analyzer and space catalog.
    /// </summary>
    public Func<ISdoStageZeroResolver, IDataInteraction> DataInteraction { get; set; } =
        _ => NullDataInteraction.Instance;

    public Func<ISdoStageZeroResolver, IUserIdMapper> UserMapper { get; set; } =
        _ => PassThroughUserMapper.Instance;

    public IFileSystemWatch FileWatch { get; set; } = NullFileSystemWatch.Instance;

    public IReadOnlyCollection<IFileBasedAggregateDescriptionSource> ExternalAggregates { get; set; } =
        Array.Empty<IFileBasedAggregateDescriptionSource>();

    public IReadOnlyCollection<ITransformationLoader> AdditionalLoaders { get; set; } 
        = Array.Empty<ITransformationLoader>();

    public IReadOnlyCollection<IExternalSdoRunnerFactory> AdditionalRunners { get; set; }
        = Array.Empty<IExternalSdoRunnerFactory>();
}
