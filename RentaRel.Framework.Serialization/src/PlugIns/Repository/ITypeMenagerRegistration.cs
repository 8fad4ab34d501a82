/*
 * Registers the ITypeMenager plug-in that resolves serialized types of members.
 */
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Repository
{
    public interface ITypeMenagerRegistration
    {
        void Register(ITypeMenager a_plugIn);
    }
}
