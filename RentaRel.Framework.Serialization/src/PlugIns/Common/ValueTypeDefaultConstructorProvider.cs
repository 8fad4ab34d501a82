/*
 * A constructor provider for value types: it emits IL that creates the serialized type as its
 * zero-initialized default and boxes it.
 */
using System;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
    /// <summary>
    /// Creates value types as their zero-initialized default, boxed to object.
    /// </summary>
    public class ValueTypeDefaultConstructorProvider : ConstructorProviderBase
    {
        public override void EmitCreateInstance(IEmitCreateInstanceContext a_ctx)
        {
            // The default struct is loaded onto the stack and then boxed, so the emitted code
            // yields an object reference of the serialized type.
            a_ctx.ILGenerator.EmitLoadDefaultStruct(a_ctx.SerializedType).Emit(OpCodes.Box, a_ctx.SerializedType);
        }

        public override Boolean CanHandle(Type a_deserializedType)
        {
            // IsValueType is also true for enums and Nullable<T>, so those types are claimed here
            // too.
            return a_deserializedType.IsValueType;
        }
    }
}
