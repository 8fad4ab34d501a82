/*
 * Registers the ISerializationOrderProvider that decides the order of serialized members.
 */
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    public interface ISerializationOrderProviderRegistration
    {
        void Register(ISerializationOrderProvider a_plugIn);
    }
}
