/*
 * Emit context for getting member data: emits serialization and loads the object as a type.
 */
using System;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization.PlugIns.API
{
    public interface IEmitGetDataContext : IEmitContext
    {
        void EmitSerialize();
        FluentILGenerator EmitLoadObject(Type a_type);
    }
}
