/*
 * A deserialization-only provider that fills a collection object which already exists, pushed by
 * EmitLoadObject, with the data bag entry for the member; it never constructs one. Arrays are
 * written by index starting at zero, and other collections are filled through ICollection<T>.Add
 * or IList.Add. Serialization requests throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
    public class CollectionDataProviderCTForDeserializationNested : IDataProviderCT
    {
        public bool ShouldSerialize(MemberInfoWrapper a_memberInfoWrapper)
        {
            return true;
        }

        public Type CompileTimeGetSerializedType(MemberInfoWrapper a_deserializedMember)
        {
            Type t = a_deserializedMember.GetSerializedType.GetElementTypeExt();
            // A non-sealed element type returns null, because the concrete type of each element is
            // not fixed at compile time.
            return t != null && t.IsSealed ? t : null;
        }

        public bool CanHandle(MemberInfoWrapper a_memberInfoWrapper, System.Reflection.ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
        {
            return a_memberInfoWrapper.IsCollection();
        }

        public void EmitGetData(IEmitGetDataContext a_ctx)
        {
            // Refuses to work on the serialization side; this provider only fills collections
            // during deserialization.
            throw new NotImplementedException("Tej wtyczki nie można używać w procesie serializacji.");
        }

        public void EmitSetData(IEmitSetDataContext a_ctx)
        {
            var type = a_ctx.SerializedMember.GetSerializedType;
            var elementType = type.GetElementTypeExt();
            var localObject = a_ctx.ILGenerator.DeclareLocal(typeof(object));

            if (type.IsArray)
            {
                var currentIndex = a_ctx.ILGenerator.DeclareLocal(typeof(int));
                // Writing starts at index 0 of the existing array, so that array must have at
                // least as many slots as the bag has items, or the element store fails at run
                // time.
                a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4_0).Emit(OpCodes.Stloc, currentIndex);
                a_ctx.EmitLoadFromDataBag(a_ctx.SerializedMember.Name);
                a_ctx.ILGenerator.EmitIterate(null, null, null, delegate
                    {
                        a_ctx.ILGenerator.Emit(OpCodes.Stloc, localObject);
                        // The target array is loaded for every item, since the element store
                        // consumes it each time.
                        a_ctx.EmitLoadObject();
                        a_ctx.ILGenerator.Emit(OpCodes.Ldloc, currentIndex);
                        // As in CollectionDataProviderCT, a non-primitive struct element is
                        // written through its address from Ldelema instead of through array and
                        // index.
                        if (!elementType.IsPrimitive && elementType.IsValueType)
                        {
                            a_ctx.ILGenerator.Emit(OpCodes.Ldelema, elementType);
                        }
                        a_ctx.ILGenerator.Emit(OpCodes.Ldloc, localObject);
                        a_ctx.EmitUnboxIfNeeded(elementType);
                        a_ctx.ILGenerator.EmitSetElement(elementType).Emit(OpCodes.Ldloc, currentIndex)
                            .Emit(OpCodes.Ldc_I4_1).Emit(OpCodes.Add).Emit(OpCodes.Stloc, currentIndex);
                    });
            }
            else
            {
                a_ctx.EmitLoadFromDataBag(a_ctx.SerializedMember.Name);
                // EmitLoadObject is the callback that pushes the existing collection before each
                // item, so Add gets it as the instance.
                a_ctx.ILGenerator.EmitIterate(null, null, a_ctx.EmitLoadObject, delegate
                {
                    // Interfaces are found by name, so ICollection`1 matches any closed
                    // ICollection<T>. The element type used for Add comes from GetElementTypeExt.
                    if (type.GetInterface(typeof(ICollection<>).Name) != null)
                    {
                        a_ctx.EmitUnboxIfNeeded(elementType);
                        a_ctx.ILGenerator.Emit(
                            OpCodes.Callvirt, CommonMethods.ICollectionGeneric_Add.Invoke(elementType));
                    }
                    else if (type.GetInterface(typeof(IList).Name) != null)
                    {
                        // IList.Add returns the index of the new item; it is popped to keep the
                        // stack balanced.
                        a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.IList_Add).Emit(OpCodes.Pop);
                    }
                    else
                    {
                        // This throws while the IL is being generated, when the iteration body is
                        // emitted, not when the emitted code runs.
                        throw new ArgumentException(string.Concat("Nie można zdeserializować kolekcji typu ", type.Name));
                    }
                });
            }
        }

        public void Init(IExtensionContainer a_extensionContainer)
        {
        }
    }
}
