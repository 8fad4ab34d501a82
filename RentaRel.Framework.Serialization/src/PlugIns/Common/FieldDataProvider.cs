/*
 * Data provider for fields. It emits loading a field's value for serialization and, through
 * DataProviderBase, storing a deserialized value back into it. OnlyPublic can limit it to public
 * fields.
 */
using System;
using RentaRel.Framework.Serialization.Common;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
	public sealed class FieldDataProvider : DataProviderBase
	{
		public Boolean OnlyPublic { get; set; }
		public override void EmitGetData( IEmitGetDataContext a_ctx )
		{
			var field = (FieldInfo)a_ctx.SerializedMember;
			Type refType = a_ctx.SerializedMember.DeclaringType;
			Label endIf = a_ctx.ILGenerator.DefineLabel();
			// Example: for a field named Price, an instance method ShouldSerializePrice on the
			// declaring type is called first, and a false result jumps past the serialization.
			MethodInfo skippingMethod = refType.GetMethod( "ShouldSerialize" + a_ctx.SerializedMember.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance );
			if (skippingMethod != null)
			{
				a_ctx.EmitLoadObject( refType ).Emit( OpCodes.Call, skippingMethod ).Emit( OpCodes.Brfalse, endIf );
			}
			a_ctx.EmitLoadObject( refType ).EmitLoadField( field );
			// Unboxing happens only when the field's declared type is neither sealed nor a
			// collection and the context reports a value type to serialize as.
			if ( !(field.FieldType.IsSealed || Utility.IsCollection(a_ctx.SerializedMember) ) 
				   && a_ctx.SerializedType != null 
				   && a_ctx.SerializedType.IsValueType
			   )
			{
				a_ctx.EmitUnboxIfNeeded( a_ctx.SerializedType );
			}
			a_ctx.EmitSerialize();
			// The label is marked even when no ShouldSerialize method was found; in that case
			// nothing branches to it.
			a_ctx.ILGenerator.MarkLabel( endIf );
		}

		protected override void UpdateValue( IEmitContext a_ctx, MemberInfo a_memberInfo )
		{
			var field = (FieldInfo)a_memberInfo;
			// On entry the stack holds the target (or struct address) and then the boxed value;
			// the value is unboxed to the field type before stfld.
			a_ctx.EmitUnboxIfNeeded( field.FieldType );
			a_ctx.ILGenerator.Emit( OpCodes.Stfld, field );
		}

		public override Boolean CanHandle( MemberInfoWrapper a_memberInfoWrapper,
										   ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity )
		{
			// Properties and any other non-field members are refused.
			var field = a_memberInfoWrapper as FieldInfoWrapper;
			if ( field == null )
			{
				return false;
			}
			if ( OnlyPublic && !field.IsPublic )
			{
				return false;
			}
			return true;
		}
	}
}
