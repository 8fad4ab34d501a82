/*
 * Emits IL that reads and rebuilds collection members, layered over an inner data provider that
 * handles the member itself. When writing, it walks an array or any IEnumerable. Before each
 * element it pushes a flag that is 0 for the first element and 1 for later ones, then lets the
 * context serialize the element. When reading, it builds an array, a generic collection or an
 * IList from the data bag's values. It leaves that collection, or null when the bag is empty, on
 * the stack for the decorating base class to hand to the inner provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Common
{
	/// <summary>
	/// A member reaches this provider only if Utility.IsCollection accepts it and the inner
	/// provider accepts it too.
	/// </summary>
	public sealed class CommaCollectionDataProvider : DecoratingDataProviderCT
	{
		public CommaCollectionDataProvider( IDataProviderCT a_innerProvider )
			: base( a_innerProvider )
		{
		}


		protected override void EmitGetData( IEmitGetDataContext a_ctx )
		{
			var deserializedType = a_ctx.SerializedMember.GetSerializedType;
			var elementType = ReflectionExtensions.GetElementTypeExt( deserializedType );
			// The flag is cleared once before the emitted loop and lives through the whole loop,
			// so the first element of each serialization sees 0.
			LocalBuilder commaFlag = a_ctx.ILGenerator.DeclareLocal<bool>();
			a_ctx.ILGenerator.Emit( OpCodes.Ldc_I4_0 )
							.Emit( OpCodes.Stloc, commaFlag );
			if ( deserializedType.IsArray )
			{
				a_ctx.ILGenerator.EmitIterateArray( elementType, () => EmitSetCommaFlag( a_ctx.ILGenerator, commaFlag ), a_ctx.EmitSerialize );
			}
			else
			{
				// For non-array collections, a null reference is popped and nothing is written;
				// otherwise the enumerator obtained here is consumed by EmitIterate.
				a_ctx.ILGenerator.EmitIf(
					() => a_ctx.ILGenerator.Emit( OpCodes.Dup ).Emit( OpCodes.Ldnull ).Emit( OpCodes.Ceq ),
					() => a_ctx.ILGenerator.Emit( OpCodes.Pop ),
					() =>
					{
						// Generic collection types use IEnumerable<T>.GetEnumerator for the
						// element type; all other types use the non-generic IEnumerable one.
						MethodInfo getter = deserializedType.IsGenericType
												? CommonMethods.IEnumerableGeneric_GetEnumerator( elementType )
												: CommonMethods.IEnumerable_GetEnumerator;
						a_ctx.ILGenerator.Emit( OpCodes.Callvirt, getter )
										.EmitIterate( deserializedType,
													  elementType,
													  () => EmitSetCommaFlag( a_ctx.ILGenerator, commaFlag ),
													  a_ctx.EmitSerialize );
					} );
			}
		}

		protected override void EmitSetData( IEmitSetDataContext a_ctx )
		{
			// The type to build comes from the type manager, and it decides which branch below is
			// emitted: an array, a generic or IList collection, or an emit-time ArgumentException.
			var listType = a_ctx.TypeMenager.GetSealedCollectionType( a_ctx.SerializedMember, a_ctx.AttributeProvider );
			var itemType = ReflectionExtensions.GetElementTypeExt( listType );
			// The interface is looked up by its simple name "IList"; the generic IList<T> has a
			// different name and does not match here.
			var isList = listType.GetInterface( typeof( IList ).Name ) != null;
			var list = a_ctx.ILGenerator.DeclareLocal( listType );
			// Holds the item count reported by the data bag; it sizes the new array and, through
			// EmitCheckContains, decides whether anything is built at all.
			var contains = a_ctx.ILGenerator.DeclareLocal( typeof( int ) );
			a_ctx.EmitDataBagContains( a_ctx.SerializedMember.Name );
			a_ctx.ILGenerator.Emit( OpCodes.Stloc, contains );
			a_ctx.ILGenerator.EmitIf(
					() => EmitCheckContains( a_ctx.ILGenerator, contains ),
					() =>
					{
					  if ( listType.IsArray )
					  {
						  var newobj = a_ctx.ILGenerator.DeclareLocal( typeof( object ) );
						  var i3 = a_ctx.ILGenerator.DeclareLocal( typeof( int ) );
						  // Example: a count of 3 gives a 3-element array, and the index i3 runs
						  // 0, 1, 2 as each value from the bag is stored.
						  a_ctx.ILGenerator
							   .Emit( OpCodes.Ldloc, contains )
							   .Emit( OpCodes.Newarr, itemType )
							   .Emit( OpCodes.Stloc, list )
							   .Emit( OpCodes.Ldc_I4_0 )
							   .Emit( OpCodes.Stloc, i3 );
						  a_ctx.EmitLoadFromDataBag( a_ctx.SerializedMember.Name );
						  a_ctx.ILGenerator.EmitIterate( null, null, null, () =>
						{
							a_ctx.ILGenerator.Emit( OpCodes.Stloc, newobj )
												.Emit( OpCodes.Ldloc, list )
												.Emit( OpCodes.Ldloc, i3 );
							// Non-primitive structs are stored through an element address, so
							// ldelema comes before the value; for other types the array and index
							// are left for EmitSetElement.
							if ( !itemType.IsPrimitive && itemType.IsValueType )
							{
								a_ctx.ILGenerator.Emit( OpCodes.Ldelema, itemType );
							}
							a_ctx.ILGenerator.Emit( OpCodes.Ldloc, newobj );
							a_ctx.EmitUnboxIfNeeded( itemType );
							a_ctx.ILGenerator.EmitSetElement( itemType )
												.EmitIncrement( i3 );
						} );
					  }
					  else if ( listType.IsGenericType || isList )
					  {
						  a_ctx.ILGenerator
							  .Emit( OpCodes.Newobj, listType.GetConstructor( Type.EmptyTypes ) )
							  .Emit( OpCodes.Stloc, list );
						  a_ctx.EmitLoadFromDataBag( a_ctx.SerializedMember.Name );
						  // The third callback pushes the collection before each item, so the body
						  // finds both the collection and the current item on the stack, ready for
						  // Add.
						  a_ctx.ILGenerator.EmitIterate( null, null,
							  () =>
								  a_ctx.ILGenerator
								  .Emit( OpCodes.Ldloc, list )
								  ,
							 () =>
							 {
								 if ( listType.IsGenericType )
								 {
									 a_ctx.EmitUnboxIfNeeded( itemType );
									 a_ctx.ILGenerator
                                        .Emit( OpCodes.Callvirt, CommonMethods.ICollectionGeneric_Add( itemType ) );
								 }
								 else
								 {

									 // IList.Add returns the new index, which is dropped to keep
									 // the stack balanced.
									 a_ctx.ILGenerator.Emit( OpCodes.Callvirt, CommonMethods.IList_Add )
													 .Emit( OpCodes.Pop );
								 }
							 }
						);
					  }
					  else
					  {
						  // Raised while the IL is being generated, not when it runs.
						  throw new ArgumentException( "Nie można zdeserializować kolekcji typu " + listType.Name );
					  }
					},
					() => a_ctx.ILGenerator.Emit( OpCodes.Ldnull )
										.Emit( OpCodes.Stloc, list ) );
			// Leaves the built collection, or null when the bag held no items, as the single
			// result; the base class stores it and passes it on.
			a_ctx.ILGenerator.Emit( OpCodes.Ldloc, list );
		}

		protected override Boolean CanHandle( MemberInfoWrapper a_memberInfoWrapper,
											  ICustomAttributeProvider a_attributeProvider,
											  ActivityKind a_activity )
		{
			return Utility.IsCollection( a_memberInfoWrapper );
		}

		public override Type CompileTimeGetSerializedType( MemberInfoWrapper a_serializedMember )
		{
			var t = ReflectionExtensions.GetElementTypeExt(a_serializedMember.GetSerializedType);
			if (t != null && t.IsSealed)
			{
				return t;
			}

			return null;
		}

		/// <summary>
		/// At run time this leaves 0 on the first call and sets the flag, then leaves 1 on every
		/// later call; for three elements the values are 0, 1, 1.
		/// </summary>
		private static FluentILGenerator EmitSetCommaFlag( FluentILGenerator a_gen, LocalBuilder a_flag )
		{
			a_gen.EmitIf( () => a_gen.Emit( OpCodes.Ldloc, a_flag ),
						  () => a_gen.Emit( OpCodes.Ldc_I4_1 ),
						  () => a_gen.Emit( OpCodes.Ldc_I4_1 )
									   .Emit( OpCodes.Stloc, a_flag )
									   .Emit( OpCodes.Ldc_I4_0 ) );
			return a_gen;
		}

		/// <summary>
		/// Pushes 1 when the stored count is greater than zero; a count of zero gives 0 and takes
		/// the branch that stores null.
		/// </summary>
		private static FluentILGenerator EmitCheckContains( FluentILGenerator a_gen, LocalBuilder a_contains )
		{
			a_gen.Emit( OpCodes.Ldloc, a_contains )
								.Emit( OpCodes.Ldc_I4_0 )
			 .Emit( OpCodes.Cgt );
			return a_gen;
		}
	}
}
