/*
 * Constructor provider that emits instance-creation code through an IEmitCreateInstanceContext.
 */
namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IConstructorProviderCT : IConstructorProvider
    {
        void EmitCreateInstance(IEmitCreateInstanceContext a_ctx);
    }
}
