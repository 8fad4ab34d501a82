/*
 * Emit context for setting member data: loads the object and reads or tests named data-bag
 * entries.
 */
namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IEmitSetDataContext : IEmitContext
    {
        void EmitLoadObject();

        void EmitLoadFromDataBag(string a_name);
        void EmitLoadFirstFromDataBag(string a_name);

        void EmitDataBagContains(string a_name);
    }
}
