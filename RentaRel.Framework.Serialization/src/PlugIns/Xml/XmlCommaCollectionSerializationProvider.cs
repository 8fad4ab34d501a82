using System;
using System.Linq;
using System.Reflection.Emit;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Plugin używany do serializacji kolekcji o sposobie przecinkowym. Wymagane w web service
	/// </summary>
	public class XmlCommaCollectionSerializationProvider : XmlSerializationProviderCT
	{
		/// <summary>
		/// Metoda generuje cialo metody serializujacej za pomoca emisji at runtime
		/// </summary>
		/// <param name="a_ctx">Kontekst serializacji</param>
		public override void EmitSerialize(IEmitSerializeContext a_ctx)
		{
			var enumerableType = a_ctx.SerializedType;
			var writer = a_ctx.ILGenerator.DeclareLocal<System.Xml.XmlWriter>();
			var addComma = a_ctx.ILGenerator.DeclareLocal<bool>();
			// Stores the value already on the evaluation stack as the comma flag, so the caller
			// must push it before this body runs.
			a_ctx.ILGenerator.Emit(OpCodes.Stloc, addComma);
			a_ctx.EmitLoadWriter();
			a_ctx.ILGenerator.Emit(OpCodes.Stloc, writer);
			if (GetConvertToString(enumerableType, out var mi))
			{
				// A comma is written only before items that follow an earlier one, so the list has
				// no leading or trailing separator.
				a_ctx.ILGenerator
					.EmitIf(
						() => a_ctx.ILGenerator.Emit(OpCodes.Ldloc, addComma),
						() => a_ctx.ILGenerator.EmitWriteCommaString(writer));
				EmitWriteInnerString(a_ctx, writer, mi);
			}
			else
				throw new ArgumentException($@"PlugIn ""XmlCommaArraySerializationProvider"" serializacji tablic przecinkowych nie potrafi zserializować typu: {enumerableType.Name}");
		}

		/// <summary>
		/// Metoda generuje cialo metody deserializujacej za pomoca emisji at runtime
		/// </summary>
		/// <param name="a_ctx">Kontekst deserializacji</param>
		public override void EmitDeserialize(IEmitDeserializeContext a_ctx)
		{
			var itemAttr = a_ctx.AttributeProvider.GetCustomAttributes<XmlArrayItemAttribute>().FirstOrDefault();
			// With no declared type the first XmlArrayItem attribute supplies the element type;
			// the member must then carry one.
			var deserializedType = a_ctx.SerializedType ?? itemAttr.Type;
			var reader = a_ctx.ILGenerator.DeclareLocal<XmlBufferedReader>();
			a_ctx.EmitLoadReader();
			a_ctx.ILGenerator
				.Emit(OpCodes.Stloc, reader)
				.EmitReadStartElement(reader)
				.EmitIf(() => a_ctx.ILGenerator.EmitIsXmlEndElement(reader),
					null,
					() =>
					{
						// The element text is split and each part is converted and stored
						// separately, so every value adds one entry to the data bag.
						a_ctx.ILGenerator.EmitReadStringElement(reader)
							.Emit(OpCodes.Call, CommonMethods.CommonMethods_Split)
							.EmitIterateArray(typeof(string), null, () =>
							{
								// A found converter with a null method means the string part is
								// stored as is, with no parsing or boxing.
								if (GetConvertFromString(deserializedType, out var mi))
								{
									if (mi != null)
									{
										a_ctx.ILGenerator.Emit(OpCodes.Call, mi);
										a_ctx.EmitBoxIfNeeded(deserializedType);
									}
									a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
								}
								else
									throw new ArgumentException($@"PlugIn ""XmlCommaArraySerializationProvider"" deserializacji tablic przecinkowych nie potrafi zdeserializować typu: {deserializedType.Name}");
							});
					});

		}

		/// <summary>
		/// Metoda definiuje czy właściwość/pole będzie serializowane za pomocą klasy XmlCommaCollectionSerializationProvider
		/// </summary>
		/// <param name="a_serializedMember">Serializowana właściwość</param>
		/// <param name="a_serializedType">Serializowany typ</param>
		/// <param name="a_attributeProvider">Atrybuty serializowanej właściwości</param>
		/// <returns>True jeżeli będzie serializowana za pomocą klasy XmlCommaCollectionSerializationProvider</returns>
		public override bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider)
		{
			// The comma attribute is checked first, so members without it never reach the
			// collection tests.
			return a_attributeProvider.GetCustomAttributes<XmlCommaArrayAttribute>().FirstOrDefault() != null && 
			       Utility.IsType(a_serializedMember) && 
			       Utility.IsCollection(a_serializedMember);
		}
	}
}
