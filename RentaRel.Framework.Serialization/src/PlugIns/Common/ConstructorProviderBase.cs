/*
 * Shared base for constructor providers that create deserialized instances in emitted IL.
 * Subclasses decide which types they handle and emit the creation. The static helpers let them
 * pick a constructor whose parameters match serialized members and push one argument per
 * parameter. CreateMemberMap builds the name lookup, IsConstructorOk checks a constructor against
 * it and yields the member names, and EmitLoadParameters uses those names, so the calls go in that
 * order.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;
using System.Reflection;
using System.Reflection.Emit;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
	public abstract class ConstructorProviderBase : IConstructorProviderCT
	{
		public abstract void EmitCreateInstance( IEmitCreateInstanceContext a_ctx );
		public abstract Boolean CanHandle( Type a_deserializedType );

		/// <summary>
		/// Does nothing by default; subclasses override it when they need the extension container.
		/// </summary>
		public virtual void Init( IExtensionContainer a_extensionContainer )
		{ }

		/// <summary>
		/// For each parameter in declaration order, it loads the member's data bag enumerator and
		/// pushes the first item, unboxed or cast to the parameter type. When the enumerator is
		/// empty it pushes a default value instead. After the loop, the stack holds every argument
		/// for newobj.
		/// </summary>
		protected static void EmitLoadParameters( IEmitCreateInstanceContext a_ctx,
												  ConstructorInfo a_ctor,
												  Dictionary<String, MemberDescriptor> a_memberMap,
												  String[] a_parameterNames )
		{
			ParameterInfo[] parameters = a_ctor.GetParameters();
			for ( int i = 0; i < parameters.Length; ++i )
			{
				Label hasElements = a_ctx.ILGenerator.DefineLabel();
				Label skipFirstElement = a_ctx.ILGenerator.DefineLabel();
				ParameterInfo parameter = parameters[ i ];
				// a_parameterNames must come from IsConstructorOk for the same constructor; an
				// unknown name makes the dictionary indexer throw KeyNotFoundException during
				// emission.
				MemberDescriptor desc = a_memberMap[ a_parameterNames[ i ] ];
				a_ctx.EmitLoadFromDataBag( desc.MemberInfoWrapper.Name );
				a_ctx.ILGenerator.Emit( OpCodes.Dup );
				a_ctx.ILGenerator.Emit( OpCodes.Callvirt, CommonMethods.IEnumerator_MoveNext ); // Zabieram pierwszy element
				a_ctx.ILGenerator.Emit( OpCodes.Brfalse, skipFirstElement );
				a_ctx.ILGenerator.Emit( OpCodes.Callvirt, CommonMethods.IEnumerator_CurrentGetter ); // A jak się da to dostaję jego wartość
				// Value types are unboxed to a copy; anything else is cast with castclass, which
				// fails at run time if the stored item has an incompatible type.
				if ( parameter.ParameterType.IsValueType )
				{
					a_ctx.ILGenerator.Emit( OpCodes.Unbox_Any, parameter.ParameterType );
				}
				else
				{
					a_ctx.ILGenerator.Emit( OpCodes.Castclass, parameter.ParameterType );
				}
				a_ctx.ILGenerator.Emit( OpCodes.Br, hasElements );
				a_ctx.ILGenerator.MarkLabel( skipFirstElement ); // Nie udaje sie pobrać pierwszego elementu. Jeśli rzeczywiście nie ma elementów - niewiele tu zmieniam
				a_ctx.ILGenerator.Emit( OpCodes.Pop ); // Zdejmuję IEnumerator
				// The default depends on the kind of type: the primitive default, a zeroed struct,
				// or a null reference.
				if ( parameter.ParameterType.IsPrimitive )
				{
					a_ctx.ILGenerator.EmitLoadDefaultPrimitive( parameter.ParameterType );
				}
				else if ( parameter.ParameterType.IsValueType )
				{
					a_ctx.ILGenerator.EmitLoadDefaultStruct( parameter.ParameterType );
				}
				else
				{
					a_ctx.ILGenerator.Emit( OpCodes.Ldnull );
				}
				a_ctx.ILGenerator.MarkLabel( hasElements ); // I zgrabiam nulla albo wartość z kolekcji
			}
		}

		/// <summary>
		/// When two members share a name, the later one in the class descriptor replaces the
		/// earlier one.
		/// </summary>
		protected static Dictionary<String, MemberDescriptor> CreateMemberMap( ClassDescriptor a_classDescriptor )
		{
			var map = new Dictionary<String, MemberDescriptor>();
			foreach ( MemberDescriptor desc in a_classDescriptor )
			{
				map[ desc.MemberInfoWrapper.Name ] = desc;
			}
			return map;
		}

		/// <summary>
		/// Accepts the constructor only if each parameter, with its first letter upper-cased, names
		/// a member whose serialized type equals the parameter type exactly. A parameterless
		/// constructor always passes. On failure, the names array is left partly filled.
		/// </summary>
		protected static Boolean IsConstructorOk( ConstructorInfo a_ctor,
												  Dictionary<String, MemberDescriptor> a_canonicalNames,
												  out String[] a_parameterNames )
		{
			ParameterInfo[] parameters = a_ctor.GetParameters();
			a_parameterNames = new String[ parameters.Length ];
			for ( int i = 0; i < parameters.Length; ++i )
			{
				ParameterInfo parameter = parameters[ i ];
				MemberDescriptor desc;
				String possibleName = GetPossibleName( parameter.Name );
				if ( !a_canonicalNames.TryGetValue( possibleName, out desc ) )
				{
					return false;
				}

				if ( desc.MemberInfoWrapper.GetSerializedType != parameter.ParameterType )
				{
					return false;
				}
				a_parameterNames[ i ] = possibleName;
			}
			return true;
		}

		/// <summary>
		/// Example: "customerId" becomes "CustomerId"; the name must have at least one character.
		/// </summary>
		private static String GetPossibleName( String a_name )
		{
			return Char.ToUpper( a_name[ 0 ] ) + a_name.Substring( 1 );
		}
	}
}
