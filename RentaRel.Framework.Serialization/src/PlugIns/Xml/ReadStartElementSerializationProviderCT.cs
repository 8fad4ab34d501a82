/*
 * Handles only the MemberInfoReadStartElement marker. On deserialization it emits a virtual call
 * of XmlReader.ReadStartElement on the current reader, and on serialization it emits nothing.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public class ReadStartElementSerializationProviderCT : ISerializationProviderCT
	{
		public void EmitSerialize(IEmitSerializeContext a_ctx)
		{
		}

		public void EmitDeserialize(IEmitDeserializeContext a_ctx)
		{
			// The reader is pushed first because it is the receiver of the callvirt that follows.
			a_ctx.EmitLoadReader();
			a_ctx.ILGenerator.Emit(OpCodes.Callvirt, CommonMethods.XmlReader_ReadStartElement);
		}

		public bool CanHandle(RentaRel.Framework.Serialization.Common.MemberInfoWrapper a_serializedMember, Type a_serializedType,
		ICustomAttributeProvider a_attributeProvider)
		{
			return a_serializedMember is MemberInfoReadStartElement;
		}

		public void Init(IExtensionContainer a_extensionContainer)
		{
		}
	}
}
