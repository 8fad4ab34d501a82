/*
 * Constructor provider returning the created object at run time from a CreateInstanceContext.
 */
namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IConstructorProviderRT: IConstructorProvider
    {
        object CreateInstance(CreateInstanceContext a_ctx);
    }
}
