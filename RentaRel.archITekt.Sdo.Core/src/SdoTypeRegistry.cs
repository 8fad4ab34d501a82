/*
 * Keeps a fixed array snapshot of the sdo type definitions; its order sets the order of runtime
 * factories and model types built in SdoSystem.Create.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api;

namespace RentaRel.archITekt.Sdo.Core;
public class SdoTypeRegistry
{
    private readonly IReadOnlyCollection<ISdoTypeDefinition> _types;

    public SdoTypeRegistry(IEnumerable<ISdoTypeDefinition> types)
    {
        _types = types.ToArray();
    }

    internal IEnumerable<ISdoTypeDefinition> All => _types;
}
