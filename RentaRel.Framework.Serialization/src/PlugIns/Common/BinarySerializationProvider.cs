/*
 * Builds IL that writes one member to a BinaryWriter, first the member's name and then its value,
 * for a fixed set of types: primitives, decimal, DateTime, TimeSpan, Guid and string. CanHandle
 * and EmitSerialize both consult the same static type-to-method table, so a type is accepted
 * exactly when the table holds a write method for it. Most types map to a BinaryWriter.Write
 * overload, and three go through private static helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
    public sealed class BinarySerializationProvider : ISerializationProviderCT
    {
        /// <summary>
        /// Each write is emitted as "push writer, push argument, call", so the call takes the
        /// writer from the stack before its argument.
        /// </summary>
        public void EmitSerialize(IEmitSerializeContext a_ctx)
        {
            // The writer goes on the stack first because it is the receiver of the instance Write
            // call that follows.
            a_ctx.EmitLoadWriter();
            // The name is taken from the member when the IL is built and is embedded as a literal,
            // so every run writes the same name.
            a_ctx.ILGenerator.Emit(OpCodes.Ldstr, a_ctx.SerializedMember.Name);
            // Each value is preceded by its member name written as a string, so the stream stores
            // name and value pairs.
            a_ctx.ILGenerator.Emit(OpCodes.Call, Sm_binaryWriter[typeof(string)]);
            a_ctx.EmitLoadWriter();
            // For the static helpers the writer and value already sit on the stack in the order of
            // their two parameters, so the same call sequence works for instance and static
            // targets.
            a_ctx.EmitLoadValue();
            // CanHandle accepts only types in the table, so the lookup finds a write method for
            // every handled member.
            a_ctx.ILGenerator.Emit(OpCodes.Call, Sm_binaryWriter[a_ctx.SerializedType]);
        }

        public void EmitDeserialize(IEmitDeserializeContext a_ctx)
        {
            throw new NotImplementedException();
        }

        public bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, ICustomAttributeProvider a_attributeProvider)
        {
            // Matching is by exact Type key, so an enum or Nullable<int> member returns false even
            // though int is supported.
            return Sm_binaryWriter.ContainsKey(a_serializedType);
        }

        public void Init(IExtensionContainer a_extensionContainer)
        {
        }

        /// <summary>
        /// The helpers take the writer as their first parameter so they line up with the stack
        /// order that EmitSerialize builds.
        /// </summary>
        private static void WriteDateTime(BinaryWriter a_writer, DateTime a_value)
        {
            // ToBinary packs the ticks and the DateTimeKind into one long, so the value takes 8
            // bytes and keeps its kind.
            a_writer.Write(a_value.ToBinary());
        }

        private static void WriteTimeSpan(BinaryWriter a_writer, TimeSpan a_value)
        {
            // Only the tick count is written, as an 8-byte long.
            a_writer.Write(a_value.Ticks);
        }

        private static void WriteGuid(BinaryWriter a_writer, Guid a_value)
        {
            // Write(byte[]) writes the raw bytes with no length prefix; a Guid always yields 16
            // bytes, so a reader can take a fixed 16.
            a_writer.Write(a_value.ToByteArray());
        }
        /// <summary>
        /// Maps each supported value type to the matching BinaryWriter.Write overload, or to a
        /// private helper that writes it through one, so the emitted call is bound without
        /// overload resolution at run time.
        /// </summary>
        private static readonly Dictionary<Type, MethodInfo> Sm_binaryWriter = new Dictionary<Type, MethodInfo>
		{

			{
				typeof(bool),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(bool)
				})
			},

			{
				typeof(byte),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(byte)
				})
			},

			{
				typeof(sbyte),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(sbyte)
				})
			},

			{
				typeof(char),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(char)
				})
			},

			{
				typeof(short),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(short)
				})
			},

			{
				typeof(ushort),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(ushort)
				})
			},

			{
				typeof(int),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(int)
				})
			},

			{
				typeof(uint),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(uint)
				})
			},

			{
				typeof(long),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(long)
				})
			},

			{
				typeof(ulong),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(ulong)
				})
			},

			{
				typeof(float),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(float)
				})
			},

			{
				typeof(double),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(double)
				})
			},

			{
				typeof(decimal),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(decimal)
				})
			},

			{
				typeof(DateTime),
				typeof(BinarySerializationProvider).GetMethod("WriteDateTime", BindingFlags.NonPublic | BindingFlags.Static)
			},

			{
				typeof(TimeSpan),
				typeof(BinarySerializationProvider).GetMethod("WriteTimeSpan", BindingFlags.NonPublic | BindingFlags.Static)
			},

			{
				typeof(Guid),
				typeof(BinarySerializationProvider).GetMethod("WriteGuid", BindingFlags.NonPublic | BindingFlags.Static)
			},

			{
				typeof(string),
				typeof(BinaryWriter).GetInstanceMethod("Write", new Type[]
				{
					typeof(string)
				})
			}
		};
    }
}
