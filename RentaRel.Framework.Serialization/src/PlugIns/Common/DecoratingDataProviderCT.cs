/*
 * Wraps another data provider so a subclass can transform a member's value on its way in and out,
 * while the inner provider still reads or writes the member itself. On serialization, the inner
 * provider runs with a context whose EmitSerialize calls back into the subclass's EmitGetData with
 * the real context. On deserialization, the subclass's EmitSetData runs first against the real
 * data bag and leaves one object on the stack. That object is put into a list, and the inner
 * provider then gets a context whose data bag is that list. Both providers must accept a member
 * for it to be handled.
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
	public abstract class DecoratingDataProviderCT : IDataProviderCT
	{
		protected abstract void EmitSetData( IEmitSetDataContext a_ctx );
		protected abstract void EmitGetData( IEmitGetDataContext a_ctx );
		protected abstract Boolean CanHandle( MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity );
		public abstract Type CompileTimeGetSerializedType( MemberInfoWrapper a_serializedMember );

		/// <summary>
		/// Set once in the constructor and used for every delegated call.
		/// </summary>
		protected IDataProviderCT InnerProvider { get; private set; }

		protected DecoratingDataProviderCT( IDataProviderCT a_innerProvider )
		{
			InnerProvider = a_innerProvider;
		}

		/// <summary>
		/// Redirects the data bag calls to the decorator's locals and forwards everything else
		/// unchanged; the name arguments are ignored because the list holds only the one produced
		/// value.
		/// </summary>
		protected sealed class InnerProviderEmitSetDataContext : IEmitSetDataContext
		{
			private readonly IEmitSetDataContext m_realContext;
			/// <summary>
			/// Local indexes in the same emitted method as the real context; they are read with
			/// ldloc, so both locals must be declared before this context is used.
			/// </summary>
			private readonly Int32 m_localListIndex;
			private readonly Int32 m_localObjectIndex;

			public InnerProviderEmitSetDataContext( IEmitSetDataContext a_realContext,
													Int32 a_localListIndex,
													Int32 a_localObjectIndex )
			{
				m_realContext = a_realContext;
				m_localListIndex = a_localListIndex;
				m_localObjectIndex = a_localObjectIndex;
			}

			public void EmitLoadObject()
			{
				m_realContext.EmitLoadObject();
			}

			public void EmitLoadFromDataBag( String a_name )
			{
				// Pushes an enumerator over the list, which holds zero or one items.
				m_realContext.ILGenerator
							 .Emit( OpCodes.Ldloc, m_localListIndex )
							 .Emit( OpCodes.Callvirt, CommonMethods.IEnumerable_GetEnumerator );
			}

			public void EmitLoadFirstFromDataBag( String a_name )
			{
				// Pushes the object the decorator produced, which is null when nothing was built.
				m_realContext.ILGenerator.Emit( OpCodes.Ldloc, m_localObjectIndex );
			}
			
			public void EmitDataBagContains(String a_name)
			{
				// The count is 0 or 1, so an inner provider that tests for a count above zero acts
				// only when the decorator produced something.
				m_realContext.ILGenerator
							 .Emit(OpCodes.Ldloc, m_localListIndex)
							 .Emit(OpCodes.Callvirt, CommonMethods.ICollection_CountGetter);
			}

			public MemberInfoWrapper SerializedMember
			{
				get { return m_realContext.SerializedMember; }
			}

			public Type SerializedType
			{
				get { return m_realContext.SerializedType; }
			}

			public ICustomAttributeProvider AttributeProvider
			{
				get { return m_realContext.AttributeProvider; }
			}

			public ITypeMenager TypeMenager
			{
				get { return m_realContext.TypeMenager; }
			}

			public FluentILGenerator ILGenerator
			{
				get { return m_realContext.ILGenerator; }
			}

			public void EmitLoadContext()
			{
				m_realContext.EmitLoadContext();
			}

			public void EmitBoxIfNeeded( Type a_type )
			{
				m_realContext.EmitBoxIfNeeded( a_type );
			}

			public void EmitUnboxIfNeeded( Type a_type )
			{
				m_realContext.EmitUnboxIfNeeded( a_type );
			}

			public void StoreMethodLevelObject( String a_uniqueId, Object a_value )
			{
				m_realContext.StoreMethodLevelObject( a_uniqueId, a_value );
			}
		}

		/// <summary>
		/// Keeps the real context for everything except EmitSerialize, which runs the stored
		/// callback instead.
		/// </summary>
		protected sealed class InnerProviderEmitGetDataContext : IEmitGetDataContext
		{
			private readonly IEmitGetDataContext m_realContext;
			private readonly Action<IEmitGetDataContext> m_externalEmitCallback;

			public InnerProviderEmitGetDataContext( IEmitGetDataContext a_realContext, Action<IEmitGetDataContext> a_externalEmitCallback )
			{
				m_realContext = a_realContext;
				m_externalEmitCallback = a_externalEmitCallback;
			}

			/// <summary>
			/// Called by the inner provider once the member's value is on the stack; the callback
			/// gets the real context, whose EmitSerialize then serializes the items.
			/// </summary>
			public void EmitSerialize()
			{
				m_externalEmitCallback( m_realContext );
			}

			public FluentILGenerator EmitLoadObject( Type a_type )
			{
				return m_realContext.EmitLoadObject( a_type );
			}

			public MemberInfoWrapper SerializedMember
			{
				get { return m_realContext.SerializedMember; }
			}

			public Type SerializedType
			{
				get { return m_realContext.SerializedType; }
			}

			public ICustomAttributeProvider AttributeProvider
			{
				get { return m_realContext.AttributeProvider; }
			}

			public ITypeMenager TypeMenager
			{
				get { return m_realContext.TypeMenager; }
			}

			public FluentILGenerator ILGenerator
			{
				get { return m_realContext.ILGenerator; }
			}

			public void EmitLoadContext()
			{
				m_realContext.EmitLoadContext();
			}

			public void EmitBoxIfNeeded( Type a_type )
			{
				m_realContext.EmitBoxIfNeeded( a_type );
			}

			public void EmitUnboxIfNeeded( Type a_type )
			{
				m_realContext.EmitUnboxIfNeeded( a_type );
			}

			public void StoreMethodLevelObject( String a_uniqueId, Object a_value )
			{
				m_realContext.StoreMethodLevelObject( a_uniqueId, a_value );
			}
		}

		void IDataProviderCT.EmitGetData( IEmitGetDataContext a_ctx )
		{
			// The inner provider drives the emission; the subclass's EmitGetData runs only where
			// the inner provider calls EmitSerialize.
			var providerAdaptingContext = new InnerProviderEmitGetDataContext( a_ctx, EmitGetData );
			InnerProvider.EmitGetData( providerAdaptingContext );
		}

		void IDataProviderCT.EmitSetData( IEmitSetDataContext a_ctx )
		{
			// Both locals are declared before the subclass emits anything, and their indexes are
			// handed to the inner context below.
			var localList = a_ctx.ILGenerator.DeclareLocal( typeof( List<Object> ) );
			var localObject = a_ctx.ILGenerator.DeclareLocal( typeof( Object ) );
			a_ctx.ILGenerator.Emit( OpCodes.Newobj, CommonMethods.List_Ctor( typeof( Object ) ) )
							.Emit( OpCodes.Stloc, localList );

			// The subclass must leave exactly one object reference on the stack, and it is stored
			// right after.
			EmitSetData( a_ctx );
			a_ctx.ILGenerator.Emit( OpCodes.Stloc, localObject );
			// A null result is not added, so the list stays empty and the inner provider sees no
			// data; a built array, for example, gives a count of 1.
			a_ctx.ILGenerator.EmitIf(
				() => a_ctx.ILGenerator.Emit( OpCodes.Ldloc, localObject )
									   .Emit( OpCodes.Ldnull )
									   .Emit( OpCodes.Ceq ),
				null,
				() => a_ctx.ILGenerator
						   .Emit( OpCodes.Ldloc, localList )
						   .Emit( OpCodes.Ldloc, localObject )
						   .Emit( OpCodes.Callvirt, CommonMethods.IList_Add )
						   .Emit(OpCodes.Pop)
				);

			InnerProvider.EmitSetData( new InnerProviderEmitSetDataContext( a_ctx, localList.LocalIndex, localObject.LocalIndex ) );
		}

		Boolean IDataProviderCT.CanHandle( MemberInfoWrapper a_memberInfoWrapper,
										   ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity )
		{
			// The inner provider is asked first; the subclass check runs only when the inner
			// provider accepts.
			return InnerProvider.CanHandle( a_memberInfoWrapper, a_attributeProvider, a_activity )
				   && CanHandle( a_memberInfoWrapper, a_attributeProvider, a_activity );
		}

		public Boolean ShouldSerialize( MemberInfoWrapper a_memberInfoWrapper )
		{
			return InnerProvider.ShouldSerialize( a_memberInfoWrapper );
		}

		public void Init( IExtensionContainer a_extensionContainer )
		{ }
	}
}
