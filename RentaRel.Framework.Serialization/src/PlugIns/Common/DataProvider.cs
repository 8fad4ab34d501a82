/*
 * Plug-ins that emit IL for serialization and deserialization. NullDataProvider accepts every
 * member and emits an object load followed by a serialize call. ParametrizedConstructorProvider
 * and ValueTypeParametrizedConstructorProvider create instances through the constructor with the
 * most parameters that IsConstructorOk accepts, for reference and value types respectively.
 * PropertyDataProvider reads and writes properties and honours a ShouldSerialize method on the
 * declaring type. All of them emit through the contexts' ILGenerator and helper emit methods, so
 * the order of the emitted instructions fixes the generated stack layout.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
    public sealed class NullDataProvider : IDataProviderCT
    {
        public bool ShouldSerialize(MemberInfoWrapper a_memberInfoWrapper)
        {
            return true;
        }

        public Type CompileTimeGetSerializedType(MemberInfoWrapper a_serializedMember)
        {
            return (Type)(MemberInfo)a_serializedMember;
        }

        public bool CanHandle(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
        {
            return true;
        }

        public void EmitGetData(IEmitGetDataContext a_ctx)
        {
            a_ctx.EmitLoadObject(null);
            a_ctx.EmitSerialize();
        }

        public void EmitSetData(IEmitSetDataContext a_ctx)
        {
            // CanHandle accepts every member and activity, so any deserialization routed to this
            // provider fails with NotSupportedException when set code is emitted.
            throw new NotSupportedException();
        }

        public void Init(IExtensionContainer a_extensionContainer)
        {
        }
    }

    public sealed class ParametrizedConstructorProvider : ConstructorProviderBase
    {
        public override void EmitCreateInstance(IEmitCreateInstanceContext a_ctx)
        {
            var memberMap = CreateMemberMap(a_ctx.TypeDescriptor);

            // Public and non-public constructors are tried from most parameters to fewest: OrderBy
            // sorts ascending and Reverse flips it, so with constructors of 0, 2 and 3 parameters
            // the 3-parameter one is checked first, and the first one IsConstructorOk accepts is
            // used. Constructors with equal counts are tried in reverse of their reflection order.
            foreach (var ctor in a_ctx.SerializedType.GetConstructors(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(a_ctor => a_ctor.GetParameters().Length).Reverse())
            {
                string[] constructorMemberNames;
                if (IsConstructorOk(ctor, memberMap, out constructorMemberNames))
                {
                    EmitLoadParameters(a_ctx, ctor, memberMap, constructorMemberNames);
                    // EmitLoadParameters has pushed the arguments for this constructor; Newobj
                    // consumes them and leaves the new reference.
                    a_ctx.ILGenerator.Emit(OpCodes.Newobj, ctor);
                    return;
                }
            }
            // Reached only when no constructor passes IsConstructorOk, including a type with no
            // instance constructors.
            throw new SerializationException(a_ctx.SerializedType, null, string.Format("Nie znaleziono odpowiedniego konstruktora dla typu '{0}'.",
                a_ctx.SerializedType));
        }

        public override Boolean CanHandle(Type a_deserializedType)
        {
            // Accepts every non-array reference type; value types are left to providers such as
            // ValueTypeParametrizedConstructorProvider, whose CanHandle accepts them.
            return !a_deserializedType.IsArray && !a_deserializedType.IsValueType;
        }
    }

    public sealed class PropertyDataProvider : DataProviderBase
    {
        public bool OnlyWritable { get; set; }
        public bool OnlyPublic { get; set; }

        public override void EmitGetData(IEmitGetDataContext a_ctx)
        {
            var propertyInfo = (PropertyInfo)(MemberInfo)a_ctx.SerializedMember;

            // Write-only properties emit no get code, so they are left out of serialization
            // without any error.
            if (propertyInfo.CanRead)
            {
                var objectType = a_ctx.SerializedMember.DeclaringType;
                var skipSerializationProcessing = a_ctx.ILGenerator.DefineLabel();

                // GetMethod looks up by name alone and throws AmbiguousMatchException if more than
                // one such method matches; the found method's signature is not checked here.
                var methodInfo = objectType.GetMethod("ShouldSerialize" +
                    a_ctx.SerializedMember.Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

                if (methodInfo != null)
                {
                    a_ctx.EmitLoadObject(objectType);

                    // Instance methods on a struct need the value's address, so the value is
                    // stored in a new local and its address is loaded instead.
                    if (objectType.IsValueType)
                    {
                        var shouldSerializeLocal = a_ctx.ILGenerator.DeclareLocal(objectType);

                        a_ctx.ILGenerator.Emit(OpCodes.Stloc, shouldSerializeLocal);
                        a_ctx.ILGenerator.Emit(OpCodes.Ldloca, shouldSerializeLocal);
                    }

                    a_ctx.ILGenerator.Emit(OpCodes.Call, methodInfo);
                    // A false result jumps past the getter and the serialize call to the label
                    // marked at the end.
                    a_ctx.ILGenerator.Emit(OpCodes.Brfalse, skipSerializationProcessing);
                }

                a_ctx.EmitLoadObject(objectType);

                if (objectType.IsValueType)
                {
                    var localVariable = a_ctx.ILGenerator.DeclareLocal(objectType);

                    a_ctx.ILGenerator.Emit(OpCodes.Stloc, localVariable);
                    a_ctx.ILGenerator.Emit(OpCodes.Ldloca, localVariable);
                }

                // GetGetMethod(true) also returns a non-public getter.
                a_ctx.ILGenerator.Emit(OpCodes.Callvirt, propertyInfo.GetGetMethod(true));

                // Unboxing happens only when the declared property type is not sealed, the member
                // is not a collection and the serialized type is a value type; for example, a
                // property declared as Object holding an Int32, with SerializedType Int32, gets
                // EmitUnboxIfNeeded(Int32).
                if (!propertyInfo.PropertyType.IsSealed && !Utility.IsCollection(a_ctx.SerializedMember) &&
                    a_ctx.SerializedType != null && a_ctx.SerializedType.IsValueType)
                    a_ctx.EmitUnboxIfNeeded(a_ctx.SerializedType);

                a_ctx.EmitSerialize();
                // Marked even when no ShouldSerialize method exists; the label then has no branch
                // to it.
                a_ctx.ILGenerator.MarkLabel(skipSerializationProcessing);
            }
        }

        public override void EmitSetData(IEmitSetDataContext a_ctx)
        {
            var propertyInfo = (PropertyInfo)(MemberInfo)a_ctx.SerializedMember;

            // Read-only properties emit no set code, so no deserialized value is assigned to them.
            if (propertyInfo.CanWrite)
                base.EmitSetData(a_ctx);
        }

        protected override void UpdateValue(IEmitContext a_ctx, MemberInfo a_memeberInfo)
        {
            var propertyInfo = (PropertyInfo)a_memeberInfo;
            // GetSetMethod(true) also returns a non-public setter, which is then invoked with Call
            // rather than Callvirt.
            var setter = propertyInfo.GetSetMethod(true);

            a_ctx.EmitUnboxIfNeeded(propertyInfo.PropertyType);
            a_ctx.ILGenerator.Emit(OpCodes.Call, setter);
        }

        public override Boolean CanHandle(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
        {
            var propertyInfo = a_memberInfoWrapper as PropertyInfoWrapper;

            if (propertyInfo == null)
                return false;

            if (OnlyPublic && !propertyInfo.IsPublic)
                return false;

            // With OnlyWritable set, a read-only property is rejected for serialization but
            // accepted for deserialization, where EmitSetData then emits nothing for it.
            return !OnlyWritable || propertyInfo.CanWrite || a_activity == ActivityKind.Deserialization;
        }
    }

    public sealed class ValueTypeParametrizedConstructorProvider : ValueTypeDefaultConstructorProvider
    {
        public override void EmitCreateInstance(IEmitCreateInstanceContext a_ctx)
        {
            var memberMap = CreateMemberMap(a_ctx.TypeDescriptor);

            // Same order as for reference types: most parameters first, and the first accepted
            // constructor wins. If none qualifies, the base class's EmitCreateInstance is used
            // instead of throwing.
            foreach (var ctor in a_ctx.SerializedType.GetConstructors(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).OrderBy(a_ctor => a_ctor.GetParameters().Length).Reverse())
            {
                string[] constructorMemberNames;

                if (IsConstructorOk(ctor, memberMap, out constructorMemberNames))
                {
                    EmitConstructorCall(a_ctx, ctor, memberMap, constructorMemberNames);
                    return;
                }
            }
            base.EmitCreateInstance(a_ctx);
        }

        public override Boolean CanHandle(Type a_deserializedType)
        {
            return a_deserializedType.IsValueType;
        }

        private static void EmitConstructorCall(IEmitCreateInstanceContext a_ctx, ConstructorInfo a_ctor,
            System.Collections.Generic.Dictionary<String, MemberDescriptor> a_memberMap, String[] a_parameterNames)
        {
            // A struct constructor runs on an address rather than through Newobj: a local is
            // declared, its address loaded, the arguments pushed and the constructor called in
            // place, then the filled local is loaded and boxed so the stack ends with an Object.
            var deserializedHack = a_ctx.ILGenerator.DeclareLocal(a_ctx.SerializedType);

            a_ctx.ILGenerator.Emit(OpCodes.Ldloca, deserializedHack);
            EmitLoadParameters(a_ctx, a_ctor, a_memberMap, a_parameterNames);
            a_ctx.ILGenerator.Emit(OpCodes.Call, a_ctor);
            a_ctx.ILGenerator.Emit(OpCodes.Ldloc, deserializedHack).Emit(OpCodes.Box, a_ctx.SerializedType);
        }
    }
}
