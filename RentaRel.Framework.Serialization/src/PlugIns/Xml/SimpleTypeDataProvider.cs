/*
 * Supplies data for a whole object whose own type converts to string. Getting data loads the
 * object and emits its serialization. Setting data copies the first data-bag entry stored under
 * the member's name into local slot 1, but only when such an entry exists.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public class SimpleTypeDataProvider: IDataProviderCT
	{
		public bool CanHandle(MemberInfoWrapper a_memberInfoWrapper, ICustomAttributeProvider a_attributeProvider, ActivityKind a_activity)
		{
			return a_memberInfoWrapper.MemberType == MemberTypes.TypeInfo &&
				XmlSerializationProviderCT.IsConvertableToString(a_memberInfoWrapper.GetSerializedType);
		}

		public void EmitGetData(IEmitGetDataContext a_ctx)
    {
	    a_ctx.EmitLoadObject(a_ctx.SerializedMember.GetSerializedType);
  		a_ctx.EmitSerialize();
    }

		public void EmitSetData(IEmitSetDataContext a_ctx)
		{
			a_ctx.ILGenerator.EmitIf(() =>
			{
				a_ctx.EmitDataBagContains(a_ctx.SerializedMember.Name);
				
				// The contains result is compared as greater than zero, so the branch runs only
				// when at least one entry is stored under that name.
				a_ctx.ILGenerator.
  			  Emit(OpCodes.Ldc_I4_0).
	  		  Emit(OpCodes.Cgt);
		  },
			() =>
			{
				a_ctx.EmitLoadFirstFromDataBag(a_ctx.SerializedMember.Name);
				// The value lands in local slot 1 of the generated method, so the surrounding
				// generated code must have declared that slot with a fitting type.
				a_ctx.ILGenerator.Emit(OpCodes.Stloc_1);
			});
		}

		public bool ShouldSerialize(MemberInfoWrapper a_memberInfoWrapper)
    {
	    // simple types need always data in DataBag
	    return true;
    }

		public Type CompileTimeGetSerializedType(MemberInfoWrapper a_serializedMember)
		{
			return a_serializedMember.GetSerializedType;
		}
		
		public void Init(IExtensionContainer a_extensionContainer)
		{ }
	}
}
