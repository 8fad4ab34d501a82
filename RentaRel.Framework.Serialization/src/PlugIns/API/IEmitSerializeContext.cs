/*
 * Serialization emit context that emits loads of the writer, the value and the attribute provider.
 */
namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IEmitSerializeContext: IEmitContext
    {
        void EmitLoadWriter();

        void EmitLoadValue();
        void EmitLoadValueA();

        void EmitLoadAttributeProvider();
    }
}
