/*
 * Serializes and deserializes the items of a collection as child elements. Serialization picks the
 * item type and element name, then passes both to the shared EmitSerializeInner. Deserialization
 * reads the wrapping start tag and loops until its end tag; each pass reads one item and stores it
 * in the data bag under the member's name. XmlSerializersConfiguration.OptimizeXml chooses between
 * two item readers. Items with a string converter are read as element text; others go through
 * complex-type deserialization, after which stray sibling elements are kept as raw XML under
 * DataBag.OnDeserializedCollectionName.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	public class XmlCollectionItemSerializationProviderCT: XmlSerializationProviderCT
	{
		public override void EmitSerialize(IEmitSerializeContext a_ctx)
		{
			// The first XmlArrayItemAttribute's Type is a fallback only when the context has no
			// serialized type; First throws if there is no such attribute.
			Type ct =  a_ctx.SerializedType ?? a_ctx.AttributeProvider.GetCustomAttributes<XmlArrayItemAttribute>(false).First().Type;
			string name = GetCollectionItemElementNameCT(a_ctx);
      EmitSerializeInner(a_ctx, ct, name, null);
		}

		public override void EmitDeserialize(IEmitDeserializeContext a_ctx)
		{
			Type deserializeType = a_ctx.SerializedType ??
				a_ctx.AttributeProvider.GetCustomAttributes<XmlArrayItemAttribute>(false).First().Type;

			LocalBuilder reader = a_ctx.ILGenerator.DeclareLocal<XmlBufferedReader>();
			a_ctx.EmitLoadReader();
			// The start tag read here belongs to the collection's wrapping element, and the loop
			// stops at that element's end tag.
			a_ctx.ILGenerator.
				Emit(OpCodes.Stloc, reader).
				EmitReadStartElement(reader).
				EmitWhileNot(() =>
				{
					a_ctx.ILGenerator.EmitIsXmlEndElement(reader);
				},
				() =>
				{
					// The variant is chosen while emitting, so the generated code contains only
					// one of them, and a later change of OptimizeXml does not alter code already
					// emitted.
					if(XmlSerializersConfiguration.OptimizeXml)
					{
						EmitDeserializeNewWay(a_ctx, reader, deserializeType);
					}
					else
					{
						EmitDeserializeOldWay(a_ctx, reader, deserializeType);
					}	
				});
		}

		private static void EmitDeserializeNewWay(IEmitDeserializeContext a_ctx, LocalBuilder reader, Type deserializeType)
		{
			LocalBuilder isNull = a_ctx.ILGenerator.DeclareLocal<bool>();
			// isNull is true only when the null attribute's text equals "true"; any other text,
			// including a null result, gives false, so the item is then read normally.
			a_ctx.ILGenerator.EmitGetNullAttribute(reader).Emit(OpCodes.Ldstr, "true").Emit(OpCodes.Call, typeof(string).GetStaticMethod("op_Equality", new Type[] { typeof(string), typeof(string) })).Emit(OpCodes.Stloc, isNull);
			
			a_ctx.ILGenerator.EmitIf(
				() =>
				{
					a_ctx.ILGenerator.
						Emit(OpCodes.Ldloc, isNull);
					return;
				},
				() =>
				{
					// NULL ELEMENT
					a_ctx.ILGenerator.
						EmitReadStartElement(reader).
						Emit(OpCodes.Ldnull);
					return;
				},
				() =>	// NOT NULL ELEMENT
				{
					MethodInfo convert;
					// For text-convertible items, the start tag and the element text are read,
					// then converted and boxed when a converter exists; with a null converter the
					// text itself is the item.
					if(GetConvertFromString(deserializeType, out convert))// searching in XmlAtributes
					{
						a_ctx.ILGenerator.
							EmitReadStartElement(reader).
							EmitReadStringElement(reader);
						if(convert != null)
						{
							a_ctx.ILGenerator.Emit(OpCodes.Call, convert);
							a_ctx.EmitBoxIfNeeded(deserializeType);
						}
					}
					else
					{
						LocalBuilder childElementName = a_ctx.ILGenerator.DeclareLocal<string>();
						// The item's element name is stored before the complex-type
						// deserialization, so the loop below can recognise the next item with the
						// same name.
						a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, childElementName);

						EmitDeserializeCallback(a_ctx, deserializeType);

						// While the current element has a different name and is not an end tag,
						// its outer XML is read and saved under
						// DataBag.OnDeserializedCollectionName. For example, with items <Foo> and
						// a stray <Bar> between them, <Bar> is kept there as text.
						a_ctx.ILGenerator.EmitWhile(
							()=>
						  {
							  a_ctx.ILGenerator.EmitAnd(
							    () =>
							    {
								    a_ctx.ILGenerator.EmitGetElementName(reader).
								      Emit(OpCodes.Ldloc, childElementName).
								      Emit(OpCodes.Call, typeof(string).GetStaticMethod("op_Inequality", new Type[] { typeof(string), typeof(string) }));
							    },
							    () =>
							    {
								    a_ctx.ILGenerator.EmitNot(() =>
								    {
									    a_ctx.ILGenerator.EmitIsXmlEndElement(reader);
								    });
							    });
						  },
						  ()=>
						  {
							  a_ctx.ILGenerator.EmitReadOuterXml(reader);
							  a_ctx.EmitSaveToDataBag(DataBag.OnDeserializedCollectionName);
						  }						  
						  );
					}
				});
			
			// This runs after every branch, the null branch included, so each item's end tag is
			// read before the value on the stack is saved under the member's name.
			a_ctx.ILGenerator.EmitReadEndElement(reader);
			a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
		}

		private static void EmitDeserializeOldWay(IEmitDeserializeContext a_ctx, LocalBuilder reader, System.Type deserializeType)
		{
			// Unlike the optimized variant, this one treats any empty element as a null item and
			// does no attribute check.
			a_ctx.ILGenerator.EmitIf(
				() =>
				{
					a_ctx.ILGenerator.
						EmitIsEmptyElement(reader);
					return;
				},
				() =>
				{
					// IS EMPTY ELEMENT
					a_ctx.ILGenerator.
						EmitReadStartElement(reader).
						Emit(OpCodes.Ldnull);
					return;
				},
				() =>	// NOT EMPTY ELEMENT
				{
					MethodInfo convert;
					if(GetConvertFromString(deserializeType, out convert))// searching in XmlAtributes
					{
						a_ctx.ILGenerator.
							EmitReadStartElement(reader).
							EmitReadStringElement(reader);
						if(convert != null)
						{
							a_ctx.ILGenerator.Emit(OpCodes.Call, convert);
							a_ctx.EmitBoxIfNeeded(deserializeType);
						}
					}
					else
					{
						LocalBuilder childElementName = a_ctx.ILGenerator.DeclareLocal<string>();
						a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, childElementName);

						EmitDeserializeCallback(a_ctx, deserializeType);							
						
						a_ctx.ILGenerator.EmitWhile(
							()=>
						  {
							  a_ctx.ILGenerator.EmitAnd(
							    () =>
							    {
								    a_ctx.ILGenerator.EmitGetElementName(reader).
								      Emit(OpCodes.Ldloc, childElementName).
								      Emit(OpCodes.Call, typeof(string).GetStaticMethod("op_Inequality", new Type[] { typeof(string), typeof(string) }));
							    },
							    () =>
							    {
								    a_ctx.ILGenerator.EmitNot(() =>
								    {
									    a_ctx.ILGenerator.EmitIsXmlEndElement(reader);
								    });
							    });
						  },
						  ()=>
						  {
							  a_ctx.ILGenerator.EmitReadOuterXml(reader);
							  a_ctx.EmitSaveToDataBag(DataBag.OnDeserializedCollectionName);
						  });						  
					}

					// Here the end-tag read sits only in the non-empty branch, so an empty item
					// element gets just the start-tag read.
					a_ctx.ILGenerator.EmitReadEndElement(reader);
				});
			
			a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
		}
		
		public override bool CanHandle(MemberInfoWrapper a_serializedMember, System.Type a_serializedType, System.Reflection.ICustomAttributeProvider a_attributeProvider)
		{
			// Only collection types with a known item type are accepted; members marked with
			// XmlAttributeAttribute or XmlElementAttribute are refused here.
			if(Utility.IsType(a_serializedMember) && Utility.IsCollection(a_serializedMember))
			{
				if(a_serializedMember.IsDefined(typeof(XmlAttributeAttribute), false) ||
				   a_serializedMember.IsDefined(typeof(XmlElementAttribute), false))
				{
					return false;
				}

				return a_serializedType != null;
			}

			return false;
		}

		private static string GetCollectionItemElementNameCT(IEmitSerializeContext a_ctx)
		{
			// The name is chosen in this order: an XmlArrayItemAttribute whose Type matches the
			// item type, then one with no Type, then the item type's own name. An attribute that
			// matches but has an empty ElementName throws. For example, [XmlArrayItem("foo",
			// typeof(Foo))] gives "foo", and no attribute at all gives "Foo".
			if(a_ctx.SerializedType != null)
			{
				XmlArrayItemAttribute attributeProviderAttr =
					a_ctx.AttributeProvider.GetXmlArrayItemAttributeByType(a_ctx.SerializedType);
				if(attributeProviderAttr != null)
				{
					if(!String.IsNullOrEmpty(attributeProviderAttr.ElementName))
					{
						return attributeProviderAttr.ElementName;
					}
					throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember
						.Name, "Atrybut XmlArrayItemAttribute nie ma ustwionej właściwości ElementName");
				}

				XmlArrayItemAttribute defaultAttr = a_ctx.AttributeProvider.GetXmlArrayItemAttributeByType(null);
				if(defaultAttr != null)
				{
					if(!String.IsNullOrEmpty(defaultAttr.ElementName))
					{
						return defaultAttr.ElementName;
					}
					throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember
						.Name, "Domyślny atrybut XmlArrayItemAttribute nie ma ustwionej właściwości ElementName");
				}

				return a_ctx.SerializedType.Name;
			}

			// Without a serialized item type no element name can be chosen, so this throws.
			throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name,
							   "Błąd krytyczny! Wtyczka CT do serializacji elementów kolekcji powinna znać typ serializowanych elementów.");
		}
	}
}
