/*
 * Emit context for creating instances, with the type's ClassDescriptor and named data-bag loads
 * and checks.
 */
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IEmitCreateInstanceContext : IEmitContext
    {
        void EmitLoadFromDataBag(string a_name);
        void EmitDataBagContains(string a_name);

        ClassDescriptor TypeDescriptor { get; }
    }
}
