/*
 * Base for data providers that move one member's value between an object and the serialized data
 * in emitted IL. Reading is left to subclasses, but writing is shared. When the data bag holds the
 * member, the first stored value is kept in a local and the target object is loaded, unboxed into
 * a local copy if it is a struct. The subclass's UpdateValue then emits the actual store.
 * SerializeByDefault and EnablePolymorphicMode control serialization without XML attributes and
 * the compile-time type of non-sealed reference members.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
	public abstract class DataProviderBase : IDataProviderCT
	{
		public abstract void EmitGetData( IEmitGetDataContext a_ctx );
		public abstract Boolean CanHandle( MemberInfoWrapper a_memberInfoWrapper,
												   ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity );

		public Boolean SerializeByDefault { get; set; }
		public Boolean EnablePolymorphicMode { get; set; }

		public virtual void EmitSetData( IEmitSetDataContext a_ctx )
		{
			var localObject = a_ctx.ILGenerator.DeclareLocal( typeof( object ) );
			var memberInfo = ( MemberInfo )a_ctx.SerializedMember;
			// The store is emitted only when the bag reports a count above zero; otherwise the
			// member keeps whatever value it already had.
			a_ctx.ILGenerator.EmitIf( () => EmitDataBagContains( a_ctx ),
									  () => EmitSetValue( a_ctx, localObject, memberInfo ) );
		}

		private void EmitSetValue( IEmitSetDataContext a_ctx, LocalBuilder a_localObject, MemberInfo a_memberInfo )
		{
			a_ctx.EmitLoadFirstFromDataBag( a_ctx.SerializedMember.Name );
			a_ctx.ILGenerator.Emit( OpCodes.Stloc, a_localObject );
			Type containingType = GetContainingType( a_ctx );
			a_ctx.EmitLoadObject();
			LocalBuilder localStruct = null;
			// A struct has to be changed through its address, so the store goes into an unboxed
			// copy that is written back afterwards.
			if (containingType.IsValueType)
			{
				localStruct = UnboxContainingStruct( a_ctx, containingType );
			}
			a_ctx.ILGenerator.Emit( OpCodes.Ldloc, a_localObject );
			UpdateValue( a_ctx, a_memberInfo );
			if (containingType.IsValueType)
			{
				UpdateContainingStruct( a_ctx, containingType, localStruct );
			}
		}

		/// <summary>
		/// Over this function embed the instruction that updates state of the deserialized object. 
		/// 
		/// The stack state on input: 
		/// * ..
		/// * {value to be set}
		/// * {object instance}
		/// The stack state on output: 
		/// * ..
		/// </summary>
		protected virtual void UpdateValue( IEmitContext a_ctx, MemberInfo a_memberInfo )
		{
			throw new NotImplementedException("Zaimplementuj UpdateValue jeśli chcesz korzystać z DataProviderBase::EmitSetData" );
		}

		/// <summary>
		/// Boxes the changed struct copy and puts it in local slot 1, so the generated method must
		/// keep the object being filled in that slot for the change to be seen.
		/// </summary>
		private static void UpdateContainingStruct( IEmitContext a_ctx, Type a_containingType, LocalBuilder a_containingStruct )
		{
			a_ctx.ILGenerator.Emit( OpCodes.Ldloc, a_containingStruct )
				.Emit( OpCodes.Box, a_containingType )
				.Emit( OpCodes.Stloc_1 );
		}

		/// <summary>
		/// Replaces the boxed object on the stack with the address of a local copy, which is what
		/// UpdateValue stores into.
		/// </summary>
		private static LocalBuilder UnboxContainingStruct( IEmitContext a_ctx, Type a_containingType )
		{
			LocalBuilder localStruct = a_ctx.ILGenerator.DeclareLocal( a_containingType );
			a_ctx.ILGenerator.Emit( OpCodes.Unbox_Any, a_containingType )
								.Emit( OpCodes.Stloc, localStruct )
								.Emit( OpCodes.Ldloca, localStruct );
			return localStruct;
		}

		private static void EmitDataBagContains( IEmitSetDataContext a_ctx )
		{
			a_ctx.EmitDataBagContains( a_ctx.SerializedMember.Name );
			a_ctx.ILGenerator.Emit( OpCodes.Ldc_I4_0 )
				.Emit( OpCodes.Cgt );
		}

		private static Type GetContainingType( IEmitContext a_ctx )
		{
			// Falls back to the member's serialized type when there is no declaring type.
			return a_ctx.SerializedMember.DeclaringType ?? a_ctx.SerializedMember.GetSerializedType;
		}

		public Type CompileTimeGetSerializedType( MemberInfoWrapper a_serializedMember )
		{
			Type t = a_serializedMember.GetSerializedType;
			// Example: with EnablePolymorphicMode on, a member of a non-sealed class type yields
			// null, while an int or a sealed class yields its own type.
			return EnablePolymorphicMode && !t.IsValueType && !t.IsSealed
					   ? null
					   : t;
		}

		public Boolean ShouldSerialize( MemberInfoWrapper a_memberInfoWrapper )
		{
            var shouldSerialize = false;
			// An exact XmlIgnoreAttribute overrides everything and returns false. Otherwise any
			// attribute from the System.Xml.Serialization namespace turns serialization on, and
			// with none of them SerializeByDefault decides. Inherited attributes are included.
			foreach ( object obj in a_memberInfoWrapper.GetCustomAttributes( true ) )
			{
				if ( obj.GetType()
						.Equals( typeof ( XmlIgnoreAttribute ) ) )
				{
					return false;
				}
				if ( !shouldSerialize && obj.GetType()
											.Namespace == "System.Xml.Serialization" )
				{
					shouldSerialize = true;
				}
			}
			return SerializeByDefault || shouldSerialize;
		}

		public void Init( IExtensionContainer a_extensionContainer )
		{ }
	}
}
