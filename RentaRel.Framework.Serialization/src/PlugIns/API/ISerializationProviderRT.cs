/*
 * Run-time serialization plug-in that serializes and deserializes directly through the given
 * contexts.
 */
using RentaRel.Framework.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface ISerializationProviderRT : IPlugIn
    {
        void Serialize(SerializeContext a_ctx);
        void Deserialize(DeserializeContext a_ctx);
    }
}
