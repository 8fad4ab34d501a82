/*
 * Creates instances of non-array reference types in emitted IL by calling their parameterless
 * instance constructor, whether public or not.
 */
using System;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using System.Reflection;
using System.Reflection.Emit;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
	public sealed class DefaultConstructorProvider : ConstructorProviderBase
	{
		public override void EmitCreateInstance( IEmitCreateInstanceContext a_ctx )
		{
			ConstructorInfo ctor = a_ctx.SerializedType.GetConstructor( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null );
			// A missing constructor is reported while the IL is being generated, as a
			// SerializationException naming the type.
			if (ctor != null)
			{
				a_ctx.ILGenerator.Emit( OpCodes.Newobj, ctor );
			}
			else
			{
				throw new SerializationException( a_ctx.SerializedType, null, String.Format( "Nie znaleziono domyślnego konstruktora bezparametrowego dla typu '{0}'.", a_ctx.SerializedType ) );
			}
		}

		public override Boolean CanHandle( Type a_deserializedType )
		{
			// Arrays and value types are refused.
			return !a_deserializedType.IsArray && !a_deserializedType.IsValueType;
		}
	}
}
