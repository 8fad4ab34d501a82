/*
 * Reads and writes a member as an XML attribute. The name comes from
 * XmlAttributeAttribute.AttributeName when non-empty, otherwise from the member's name; the
 * namespace comes from Namespace when non-empty, otherwise null. Serialization converts the value
 * to text when a converter exists and hands writer, name, namespace and text to
 * XmlSerializersConfiguration.WriteAttributeString. Deserialization reads the attribute, converts
 * it back and stores it in the data bag under the member's name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;

using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public class XmlAttributeSerializationProviderCT: XmlSerializationProviderCT
	{
		public override void EmitSerialize(IEmitSerializeContext a_ctx)
		{
			XmlAttributeAttribute attr =
				a_ctx.SerializedMember.GetCustomAttributes<XmlAttributeAttribute>(false).FirstOrDefault();

			string name = attr != null && !String.IsNullOrEmpty(attr.AttributeName) ? attr.AttributeName :
				a_ctx.SerializedMember.Name;
			string ns = attr != null && !String.IsNullOrEmpty(attr.Namespace) ? attr.Namespace : null;

			// The pushes follow the parameter order of WriteAttributeString: writer, name,
			// namespace, then the value.
			a_ctx.EmitLoadWriter();
			a_ctx.ILGenerator.Emit(OpCodes.Ldstr, name);
			if(ns == null)
			{
				a_ctx.ILGenerator.Emit(OpCodes.Ldnull);
			}
			else
			{
				a_ctx.ILGenerator.Emit(OpCodes.Ldstr, ns);
			}
			a_ctx.EmitLoadValue();
			MethodInfo convert;
			// The attribute's Type is used only when the context has no serialized type. When the
			// lookup succeeds but yields a null converter, the value is passed on as loaded, with
			// no conversion call.
			if(GetConvertToString(a_ctx.SerializedType ?? attr.Type, out convert) && convert != null)
			{
				a_ctx.ILGenerator.Emit(OpCodes.Call, convert);
			}
			a_ctx.ILGenerator.Emit(OpCodes.Call, typeof(RentaRel.Framework.Serialization.XmlSerializersConfiguration).GetStaticMethod("WriteAttributeString", new Type[] { typeof(System.Xml.XmlWriter), typeof(string), typeof(string), typeof(string) }));
		}

		public override void EmitDeserialize(IEmitDeserializeContext a_ctx)
		{
			LocalBuilder attrValue = a_ctx.ILGenerator.DeclareLocal<string>();
			XmlAttributeAttribute attr =
				a_ctx.SerializedMember.GetCustomAttributes<XmlAttributeAttribute>(false).FirstOrDefault();
			string name = attr != null && !String.IsNullOrEmpty(attr.AttributeName) ? attr.AttributeName :
				a_ctx.SerializedMember.Name;
			string ns = attr != null && !String.IsNullOrEmpty(attr.Namespace) ? attr.Namespace : null;

			LocalBuilder reader = a_ctx.ILGenerator.DeclareLocal<XmlBufferedReader>();
			a_ctx.EmitLoadReader();
			// The attribute text is kept in a local and tested as a reference, so a null result
			// stores nothing in the data bag.
			a_ctx.ILGenerator.
				Emit(OpCodes.Stloc, reader).
				EmitGetAttribute(reader, name, ns).
				Emit(OpCodes.Stloc, attrValue).
				EmitIf(() =>
				{
					a_ctx.ILGenerator.Emit(OpCodes.Ldloc, attrValue);
				},
				() =>
				{
					MethodInfo convert;
					Type serializedType =  a_ctx.SerializedType ?? attr.Type;
					// A Nullable member is read through its nullable converter, which maps the
					// empty text written for null back to null.
					Type memberType = a_ctx.TypeMenager.GetSerializedType(a_ctx.SerializedMember, a_ctx.AttributeProvider);
					if(memberType != null && Nullable.GetUnderlyingType(memberType) != null)
						serializedType = memberType;
					// With a null converter the raw attribute text is stored; otherwise the
					// converted value is boxed when needed before it is saved.
					if(GetConvertFromString(serializedType, out convert))// searching in XmlAtributes
					{
						a_ctx.ILGenerator.Emit(OpCodes.Ldloc, attrValue);
						if(convert != null)
						{
							a_ctx.ILGenerator.Emit(OpCodes.Call, convert);
							a_ctx.EmitBoxIfNeeded(serializedType);
						}
					}

					a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
				});
		}

		public override bool CanHandle(RentaRel.Framework.Serialization.Common.MemberInfoWrapper a_serializedMember, System.Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider)
		{
			// Accepts only members that carry XmlAttributeAttribute. The attribute's Type takes
			// priority over the passed serialized type, and the member is accepted only if a
			// to-string converter exists for the chosen type.
			if(Utility.IsMember(a_serializedMember))
			{
				XmlAttributeAttribute attr = a_serializedMember.GetCustomAttributes<XmlAttributeAttribute>(false).FirstOrDefault();
				if(attr != null)
				{
					MethodInfo convert;
					if(attr.Type != null)
					{
						return GetConvertToString(attr.Type, out convert);
					}
					if(a_serializedType != null)
					{
						return GetConvertToString(a_serializedType, out convert);
					}
				}			
			}
			
			return false;
		}
	}
}
