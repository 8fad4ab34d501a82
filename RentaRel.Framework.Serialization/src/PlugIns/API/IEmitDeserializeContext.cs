/*
 * Deserialization emit context adding reader and attribute-provider loads, named data-bag saves
 * and the type's ClassDescriptor.
 */
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IEmitDeserializeContext : IEmitContext
    {
        void EmitLoadReader();

        void EmitSaveToDataBag(string a_name);

        ClassDescriptor TypeDescriptor { get; }

        void EmitLoadAttributeProvider();
    }
}
