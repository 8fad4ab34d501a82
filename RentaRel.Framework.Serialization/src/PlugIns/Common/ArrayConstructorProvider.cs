/*
 * Emits IL that allocates an array for deserialization, taking the length from the int that
 * EmitDataBagContains leaves on the stack for the entry named after the array type. CanHandle
 * accepts only array types.
 */
using System;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
    public sealed class ArrayConstructorProvider : IConstructorProviderCT
    {
        public void EmitCreateInstance(IEmitCreateInstanceContext a_ctx)
        {
            a_ctx.EmitDataBagContains(a_ctx.SerializedType.Name);
            // Newarr takes the count pushed just above as the length and the element type from the
            // array type.
            a_ctx.ILGenerator.Emit(OpCodes.Newarr, a_ctx.SerializedType.GetElementType());
        }

        public bool CanHandle(Type a_deserializedType)
        {
            return a_deserializedType.IsArray;
        }

        public void Init(IExtensionContainer a_extensionContainer)
        {
        }
    }
}
