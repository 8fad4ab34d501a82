/*
 * Decorates an inner data provider with IL generation for collection members. On the serialize
 * side it walks an array by index, or calls GetEnumerator on any other non-null collection, and
 * emits serialization for each element. On the deserialize side it reads the item count from the
 * data bag. If the count is positive it builds an array, or a collection made with its
 * parameterless constructor, and fills it from the bag items; otherwise it yields null. Either
 * way, the result is left on the evaluation stack.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
    public sealed class CollectionDataProviderCT : DecoratingDataProviderCT
    {
        public CollectionDataProviderCT(IDataProviderCT a_innerProvider)
            : base(a_innerProvider)
        {
        }

        /// <summary>
        /// The collection instance is expected on the evaluation stack. The Dup and Pop below keep
        /// the stack balanced around the null test.
        /// </summary>
        protected override void EmitGetData(IEmitGetDataContext a_ctx)
        {
            Type type = a_ctx.SerializedMember.GetSerializedType;
            Type elementType = type.GetElementTypeExt();

            if (type.IsArray)
            {
                // Arrays are iterated directly, with no null check or enumerator; the callback
                // emits serialization for each element.
                a_ctx.ILGenerator.EmitIterateArray(elementType, null, delegate
                {
                    a_ctx.EmitSerialize();
                });
                return;
            }

            a_ctx.ILGenerator.EmitIf(delegate
            {
                // Dup lets the null test consume a copy, so the original reference stays on the
                // stack for the GetEnumerator call.
                a_ctx.ILGenerator.Emit(OpCodes.Dup);
            }, delegate
            {
                // Generic collections use IEnumerable<T>.GetEnumerator closed over the element
                // type; other collections use the non-generic IEnumerable.GetEnumerator.
                MethodInfo getEnumerator = type.IsGenericType ? CommonMethods.IEnumerableGeneric_GetEnumerator.Invoke(elementType) : CommonMethods.IEnumerable_GetEnumerator;
                a_ctx.ILGenerator.Emit(OpCodes.Callvirt, getEnumerator).EmitIterate(type, elementType, null, delegate
                {
                    // If the element type is not sealed and the context's SerializedType is a
                    // value type, the item is unboxed to that type before EmitSerialize.
                    if (!elementType.IsSealed)
                    {
                        if (a_ctx.SerializedType != null)
                        {
                            if (a_ctx.SerializedType.IsValueType)
                            {
                                a_ctx.EmitUnboxIfNeeded(a_ctx.SerializedType);
                            }
                        }
                    }
                    a_ctx.EmitSerialize();
                });
            }, delegate
            {
                // A null collection emits nothing; popping the duplicated null leaves the stack as
                // it was before this method.
                a_ctx.ILGenerator.Emit(OpCodes.Pop);
            });
        }

        /// <summary>
        /// The target type comes from the type manager's GetSealedCollectionType rather than the
        /// member's declared type, so an attribute can pick the concrete collection to build.
        /// </summary>
        protected override void EmitSetData(IEmitSetDataContext a_ctx)
        {
            Type type = a_ctx.TypeMenager.GetSealedCollectionType(a_ctx.SerializedMember, a_ctx.AttributeProvider);
            Type elementType = type.GetElementTypeExt();

            if (type.IsArray)
            {
                // localObject holds the current bag item, array is the result, the next local
                // holds the item count and localIndex is the write position.
                var localObject = a_ctx.ILGenerator.DeclareLocal(typeof(object));
                var array = a_ctx.ILGenerator.DeclareLocal(type);
                var localDataBagElementContains = a_ctx.ILGenerator.DeclareLocal(typeof(int));
                var localIndex = a_ctx.ILGenerator.DeclareLocal(typeof(int));
                a_ctx.EmitDataBagContains(a_ctx.SerializedMember.Name);
                // The count is stored once because it is used twice, in the positive test and as
                // the array length. For example, a count of 3 gives a three-element array filled
                // at indexes 0, 1 and 2.
                a_ctx.ILGenerator.Emit(OpCodes.Stloc, localDataBagElementContains);
                a_ctx.ILGenerator.EmitIf(delegate
                {
                    // Cgt with 0 means only a positive count builds an array; a count of zero
                    // gives null rather than an empty array.
                    a_ctx.ILGenerator.Emit(OpCodes.Ldloc, localDataBagElementContains).Emit(OpCodes.Ldc_I4_0).Emit(OpCodes.Cgt);
                }, delegate
                {
                    a_ctx.ILGenerator.Emit(OpCodes.Ldloc, localDataBagElementContains).Emit(OpCodes.Newarr, elementType).Emit(OpCodes.Stloc, array);
                    a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4_0).Emit(OpCodes.Stloc, localIndex);

                    a_ctx.EmitLoadFromDataBag(a_ctx.SerializedMember.Name);
                    a_ctx.ILGenerator.EmitIterate(null, null, null, delegate
                    {
                        // Each iterated item is saved first, so the array and index can be pushed
                        // beneath it in the order the element store needs.
                        a_ctx.ILGenerator.Emit(OpCodes.Stloc, localObject).Emit(OpCodes.Ldloc, array).Emit(OpCodes.Ldloc, localIndex);
                        if (!elementType.IsPrimitive && elementType.IsValueType)
                        {
                            // For non-primitive value types, Ldelema replaces the array and index
                            // with the element's address, so EmitSetElement writes through that
                            // address.
                            a_ctx.ILGenerator.Emit(OpCodes.Ldelema, elementType);
                        }
                        a_ctx.ILGenerator.Emit(OpCodes.Ldloc, localObject);
                        a_ctx.EmitUnboxIfNeeded(elementType);
                        // After each store, localIndex goes up by one, so items fill the array in
                        // bag order.
                        a_ctx.ILGenerator.EmitSetElement(elementType).Emit(OpCodes.Ldloc, localIndex).Emit(OpCodes.Ldc_I4_1).Emit(OpCodes.Add).Emit(OpCodes.Stloc, localIndex);
                    });
                }, delegate
                {
                    a_ctx.ILGenerator.Emit(OpCodes.Ldnull).Emit(OpCodes.Stloc, array);
                });
                // Both branches assign array, so this push yields either the filled array or null.
                a_ctx.ILGenerator.Emit(OpCodes.Ldloc, array);
                return;
            }
            else
            {
                var collection = a_ctx.ILGenerator.DeclareLocal(type);
                a_ctx.ILGenerator.EmitIf(delegate
                {
                    // Here the count is used only for the test and is not stored, because the
                    // collection constructor needs no length.
                    a_ctx.EmitDataBagContains(a_ctx.SerializedMember.Name);
                    a_ctx.ILGenerator.Emit(OpCodes.Ldc_I4_0).Emit(OpCodes.Cgt);
                }, delegate
                {
                    // The collection type must have a public parameterless constructor.
                    a_ctx.ILGenerator.Emit(OpCodes.Newobj, type.GetConstructor(Type.EmptyTypes)).Emit(OpCodes.Stloc, collection);

                    a_ctx.EmitLoadFromDataBag(a_ctx.SerializedMember.Name);
                    // The third callback pushes the collection, so each Add call gets the
                    // collection as its instance, followed by the item.
                    a_ctx.ILGenerator.EmitIterate(null, null, delegate
                    {
                        a_ctx.ILGenerator.Emit(OpCodes.Ldloc, collection);
                    }, delegate
                    {
                        // ICollection<T>.Add returns void and needs a typed item, hence the unbox.
                        // IList.Add returns the new index, which is popped.
                        if (type.IsGenericType)
                        {
                            a_ctx.EmitUnboxIfNeeded(elementType);
                            a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.ICollectionGeneric_Add.Invoke(elementType));
                            return;
                        }
                        else
                        {
                            a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.IList_Add).Emit(OpCodes.Pop);
                            return;
                        }
                    });
                }, delegate
                {
                    // A count of zero or less gives a null collection, matching the array branch.
                    a_ctx.ILGenerator.Emit(OpCodes.Ldnull).Emit(OpCodes.Stloc, collection);
                });
                a_ctx.ILGenerator.Emit(OpCodes.Ldloc, collection);
            }
        }

        protected override bool CanHandle(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
        {
            return a_memberInfoWrapper.IsCollection();
        }

        /// <summary>
        /// Returns the element type when it is a value type or sealed, since only then is it known
        /// at compile time. For example, List&lt;int&gt; gives int, string[] gives string, and
        /// List&lt;object&gt; gives null.
        /// </summary>
        public override Type CompileTimeGetSerializedType(MemberInfoWrapper a_serializedMember)
        {
            Type elementTypeExt =
                a_serializedMember.GetSerializedType.GetElementTypeExt();

            if (elementTypeExt != null)
            {
                if (elementTypeExt.IsValueType || elementTypeExt.IsSealed)
                {
                    return elementTypeExt;
                }
            }
            return null;
        }
    }
}
