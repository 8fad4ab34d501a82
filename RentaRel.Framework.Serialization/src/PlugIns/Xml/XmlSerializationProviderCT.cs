using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns.API;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Baza wtyczek CT serializacji atrybutowej xml: konwersje typów prostych na tekst i z tekstu
	/// oraz emisja zapisu jednego elementu i wywołania deserializacji zagnieżdżonej.
	/// </summary>
	public abstract class XmlSerializationProviderCT : ISerializationProviderCT
	{
		#region pola prywatne

		private IExtensionContainer m_extensionContainer;

		#endregion

		#region implementacja interfejsu 'ISerializationProviderCT'

		public abstract void EmitSerialize(IEmitSerializeContext a_ctx);

		public abstract void EmitDeserialize(IEmitDeserializeContext a_ctx);

		public abstract bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, ICustomAttributeProvider a_attributeProvider);

		public virtual void Init(IExtensionContainer a_extensionContainer)
		{
			m_extensionContainer = a_extensionContainer;
		}

		#endregion

		#region właściwości chronione

		/// <summary>
		/// Cache oczekiwanych nazw elementów przy deserializacji, z kontenera rozszerzeń serializera.
		/// </summary>
		protected XmlElementNamesCacheForDeserialization DeserializationNamesCache
		{
			get { return m_extensionContainer.Resolve<XmlElementNamesCacheForDeserialization>(); }
		}

		#endregion

		#region konwersje

		/// <summary>
		/// Informuje czy wartość typu zapisuje się jako tekst.
		/// </summary>
		public static bool IsConvertableToString(Type a_type)
		{
			MethodInfo l_convert;
			return GetConvertToString(a_type, out l_convert);
		}

		/// <summary>
		/// Wyszukuje metodę statyczną zamieniającą wartość typu na tekst. Dla stringa zwraca true i
		/// <paramref name="a_convert"/> równe null (wartość nie wymaga konwersji).
		/// </summary>
		/// <returns>false, jeżeli typ nie zapisuje się jako tekst.</returns>
		protected static bool GetConvertToString(Type a_type, out MethodInfo a_convert)
		{
			a_convert = null;
			if (a_type == null)
				return false;
			if (a_type == typeof(string))
				return true;

			Type l_underlying = Nullable.GetUnderlyingType(a_type);
			if (a_type.IsEnum)
				a_convert = GetConverter("EnumToString").MakeGenericMethod(a_type);
			else if (l_underlying != null && l_underlying.IsEnum)
				a_convert = GetConverter("NullableEnumToString").MakeGenericMethod(l_underlying);
			else
				a_convert = FindConverter("ToString", a_type, typeof(string));
			return a_convert != null;
		}

		/// <summary>
		/// Wyszukuje metodę statyczną zamieniającą tekst na wartość typu. Dla stringa zwraca true i
		/// <paramref name="a_convert"/> równe null (tekst zapisywany jest bez konwersji).
		/// </summary>
		/// <returns>false, jeżeli typ nie odczytuje się z tekstu.</returns>
		protected static bool GetConvertFromString(Type a_type, out MethodInfo a_convert)
		{
			a_convert = null;
			if (a_type == null)
				return false;
			if (a_type == typeof(string))
				return true;

			Type l_underlying = Nullable.GetUnderlyingType(a_type);
			if (a_type.IsEnum)
				a_convert = GetConverter("ToEnum").MakeGenericMethod(a_type);
			else if (l_underlying != null && l_underlying.IsEnum)
				a_convert = GetConverter("ToNullableEnum").MakeGenericMethod(l_underlying);
			else if (l_underlying != null)
				a_convert = FindConverter("ToNullable" + l_underlying.Name, typeof(string), a_type);
			else
				a_convert = FindConverter("To" + a_type.Name, typeof(string), a_type);
			return a_convert != null;
		}

		/// <summary>
		/// Szuka najpierw w <see cref="XmlConvertExtensions"/> (daty w trybie RoundtripKind, typy nullable),
		/// potem w <see cref="XmlConvert"/>; typy parametru i wyniku muszą się zgadzać dokładnie.
		/// </summary>
		internal static MethodInfo FindConverter(string a_name, Type a_parameterType, Type a_returnType)
		{
			foreach (Type l_owner in new[] { typeof(XmlConvertExtensions), typeof(XmlConvert) })
			{
				MethodInfo l_method = l_owner.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(a_m => a_m.Name == a_name && !a_m.IsGenericMethodDefinition && a_m.ReturnType == a_returnType
						&& a_m.GetParameters().Length == 1 && a_m.GetParameters()[0].ParameterType == a_parameterType);
				if (l_method != null)
					return l_method;
			}
			return null;
		}

		private static MethodInfo GetConverter(string a_name)
		{
			return typeof(XmlConvertExtensions).GetMethod(a_name, BindingFlags.Static | BindingFlags.NonPublic);
		}

		#endregion

		#region emisja

		/// <summary>
		/// Emituje zapis wartości (z <see cref="IEmitSerializeContext.EmitLoadValue"/>) jako jednego elementu:
		/// typy proste jako tekst, pozostałe przez serializację zagnieżdżoną, null jako pusty element z atrybutem isNull.
		/// </summary>
		/// <param name="a_ctx">kontekst serializacji</param>
		/// <param name="a_type">typ zapisywanej wartości</param>
		/// <param name="a_elementName">nazwa elementu</param>
		/// <param name="a_nameSpace">namespace elementu albo null</param>
		protected static void EmitSerializeInner(IEmitSerializeContext a_ctx, Type a_type, string a_elementName, string a_nameSpace)
		{
			LocalBuilder l_writer = a_ctx.ILGenerator.DeclareLocal<XmlWriter>();
			a_ctx.EmitLoadWriter();
			a_ctx.ILGenerator.Emit(OpCodes.Stloc, l_writer)
				.EmitWriteStartElement(l_writer, a_elementName, a_nameSpace);

			Type l_underlying = Nullable.GetUnderlyingType(a_type);
			if (a_type.IsValueType && l_underlying == null)
			{
				EmitWriteInnerValue(a_ctx, l_writer, a_type);
			}
			else
			{
				a_ctx.ILGenerator.EmitIf(() =>
				{
					if (l_underlying != null && IsValueInTypedLocal(a_ctx))
					{
						a_ctx.EmitLoadValueA();
						a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.NullableGeneric_HasValueGetter(l_underlying));
					}
					else
					{
						a_ctx.EmitLoadValue();
					}
				},
				() => EmitWriteInnerValue(a_ctx, l_writer, a_type),
				() => a_ctx.ILGenerator.EmitWriteNullAttribute(l_writer));
			}

			a_ctx.ILGenerator.EmitWriteEndElement(l_writer);
		}

		/// <summary>
		/// Emituje zapis wartości jako tekstu elementu: ładuje writer i wartość, wywołuje konwersję
		/// (jeżeli jest) i <see cref="XmlSerializersConfiguration.WriteString"/>.
		/// </summary>
		protected static void EmitWriteInnerString(IEmitSerializeContext a_ctx, LocalBuilder a_writer, MethodInfo a_convert)
		{
			a_ctx.ILGenerator.Emit(OpCodes.Ldloc, a_writer);
			EmitLoadValueAs(a_ctx, a_convert != null ? a_convert.GetParameters()[0].ParameterType : typeof(string));
			if (a_convert != null)
				a_ctx.ILGenerator.Emit(OpCodes.Call, a_convert);
			a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.XmlWriter_WriteString2);
		}

		/// <summary>
		/// Emituje deserializację zagnieżdżoną: context.Deserialize(typ, dostawca atrybutów); wynik
		/// (object) zostaje na stosie.
		/// </summary>
		protected static void EmitDeserializeCallback(IEmitDeserializeContext a_ctx, Type a_type)
		{
			a_ctx.EmitLoadContext();
			a_ctx.ILGenerator.EmitLoadType(a_type);
			a_ctx.EmitLoadAttributeProvider();
			a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.DeserializationContext_Deserialize);
		}

		private static void EmitWriteInnerValue(IEmitSerializeContext a_ctx, LocalBuilder a_writer, Type a_type)
		{
			MethodInfo l_convert;
			if (GetConvertToString(a_type, out l_convert))
			{
				EmitWriteInnerString(a_ctx, a_writer, l_convert);
				return;
			}

			// context.Serialize(value, attributeProvider) - zawartość trafia do bieżącego elementu
			a_ctx.EmitLoadContext();
			EmitLoadValueAs(a_ctx, a_type);
			a_ctx.EmitBoxIfNeeded(a_type);
			a_ctx.EmitLoadAttributeProvider();
			a_ctx.ILGenerator.Emit(OpCodes.Call, CommonMethods.SerializationContext_Serialize);
		}

		/// <summary>
		/// Wartość wartościowa leży w zmiennej swojego typu tylko, gdy typ serializowany kontekstu jest
		/// wartościowy; w przeciwnym razie zmienna jest typu object i trzeba ją rozpakować.
		/// </summary>
		private static void EmitLoadValueAs(IEmitSerializeContext a_ctx, Type a_type)
		{
			a_ctx.EmitLoadValue();
			if (!IsValueInTypedLocal(a_ctx))
				a_ctx.EmitUnboxIfNeeded(a_type);
		}

		private static bool IsValueInTypedLocal(IEmitSerializeContext a_ctx)
		{
			return a_ctx.SerializedType != null && a_ctx.SerializedType.IsValueType;
		}

		#endregion
	}
}
