using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Xml;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.PlugIns.Xml
{
	/// <summary>
	/// Baza wtyczek RT serializacji atrybutowej xml: konwersje typów prostych (przez refleksję),
	/// rozwiązywanie zapisanych nazw typów i zapis jednego elementu.
	/// </summary>
	public abstract class XmlSerializationProviderRT : ISerializationProviderRT
	{
		#region pola prywatne

		/// <summary>
		/// Typy rozwiązane z nazw zapisanych w atrybucie "type"; współdzielone, bo nazwa wskazuje zawsze ten sam typ.
		/// </summary>
		private static readonly ConcurrentDictionary<string, Type> Sm_typesCache = new ConcurrentDictionary<string, Type>();

		private IExtensionContainer m_extensionContainer;

		#endregion

		#region implementacja interfejsu 'ISerializationProviderRT'

		public abstract void Serialize(SerializeContext a_ctx);

		public abstract void Deserialize(DeserializeContext a_ctx);

		public virtual void Init(IExtensionContainer a_extensionContainer)
		{
			m_extensionContainer = a_extensionContainer;
		}

		#endregion

		#region właściwości chronione

		/// <summary>
		/// Cache nazw elementów przy serializacji, z kontenera rozszerzeń serializera.
		/// </summary>
		protected XmlElementNamesCache NamesCache
		{
			get { return m_extensionContainer.Resolve<XmlElementNamesCache>(); }
		}

		/// <summary>
		/// Cache oczekiwanych nazw elementów przy deserializacji, z kontenera rozszerzeń serializera.
		/// </summary>
		protected XmlElementNamesCacheForDeserialization DeserializationNamesCache
		{
			get { return m_extensionContainer.Resolve<XmlElementNamesCacheForDeserialization>(); }
		}

		#endregion

		#region metody chronione

		/// <summary>
		/// Zwraca funkcję zapisującą wartość typu jako tekst albo null, jeżeli typ nie jest prosty.
		/// </summary>
		protected static Func<object, string> GetFormatter(Type a_type)
		{
			if (a_type == typeof(string))
				return a_value => XmlConvertExtensions.ToString((string)a_value);

			Type l_underlying = Nullable.GetUnderlyingType(a_type);
			if (a_type.IsEnum)
				return a_value => XmlConvertExtensions.UntypedEnumToString(a_type, a_value);
			if (l_underlying != null && l_underlying.IsEnum)
				return a_value => XmlConvertExtensions.NullableUntypedEnumToString(l_underlying, a_value);

			MethodInfo l_convert = XmlSerializationProviderCT.FindConverter("ToString", a_type, typeof(string));
			if (l_convert == null)
				return null;
			return a_value => (string)Invoke(l_convert, a_value);
		}

		/// <summary>
		/// Zwraca funkcję odczytującą wartość typu z tekstu albo null, jeżeli typ nie jest prosty.
		/// </summary>
		protected static Func<string, object> GetParser(Type a_type)
		{
			if (a_type == typeof(string))
				return a_text => a_text;

			Type l_underlying = Nullable.GetUnderlyingType(a_type);
			if (a_type.IsEnum)
				return a_text => XmlConvertExtensions.ToUntypedEnum(a_type, a_text);
			if (l_underlying != null && l_underlying.IsEnum)
				return a_text => XmlConvertExtensions.ToNullableUntypedEnum(l_underlying, a_text);

			MethodInfo l_convert = l_underlying != null
				? XmlSerializationProviderCT.FindConverter("ToNullable" + l_underlying.Name, typeof(string), a_type)
				: XmlSerializationProviderCT.FindConverter("To" + a_type.Name, typeof(string), a_type);
			if (l_convert == null)
				return null;
			return a_text => Invoke(l_convert, a_text);
		}

		/// <summary>
		/// Rozwiązuje nazwę typu zapisaną przez serializer (<see cref="XmlSerializersConfiguration.GetType"/>), z cache.
		/// </summary>
		protected static Type GetCachedType(string a_typeName)
		{
			return Sm_typesCache.GetOrAdd(a_typeName, XmlSerializersConfiguration.GetType);
		}

		/// <summary>
		/// Zapisuje wartość kontekstu jako jeden element: atrybut z nazwą typu (gdy podana), typy proste
		/// jako tekst, pozostałe przez serializację zagnieżdżoną, null jako pusty element z atrybutem isNull.
		/// </summary>
		protected static void SerializeInner(SerializeContext a_ctx, string a_localName, string a_nameSpace, string a_type)
		{
			XmlWriter l_writer = (XmlWriter)a_ctx.Writer;
			if (String.IsNullOrEmpty(a_nameSpace))
				l_writer.WriteStartElement(XmlConvert.EncodeLocalName(a_localName));
			else
				l_writer.WriteStartElement(XmlConvert.EncodeLocalName(a_localName), a_nameSpace);

			if (a_type != null)
				XmlSerializersConfiguration.WriteAttributeStringBuildInSerializer(l_writer, Utility.TYPE_ATTRIBUTE_NAME, a_type);

			if (a_ctx.SerializedValue == null)
			{
				XmlSerializersConfiguration.WriteAttributeStringBuildInSerializer(l_writer, Utility.NULL_ATTRIBUTE_NAME, "true");
			}
			else
			{
				Func<object, string> l_formatter = GetFormatter(a_ctx.SerializedValue.GetType());
				if (l_formatter != null)
					XmlSerializersConfiguration.WriteString(l_writer, l_formatter(a_ctx.SerializedValue));
				else
					a_ctx.Context.Serialize(a_ctx.SerializedValue, a_ctx.AttributeProvider);
			}

			l_writer.WriteEndElement();
		}

		#endregion

		#region metody prywatne

		/// <summary>
		/// Wywołuje konwerter, przekazując dalej jego własny wyjątek (np. FormatException) zamiast TargetInvocationException.
		/// </summary>
		private static object Invoke(MethodInfo a_convert, object a_argument)
		{
			try
			{
				return a_convert.Invoke(null, new[] { a_argument });
			}
			catch (TargetInvocationException l_ex)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(l_ex.InnerException).Throw();
				throw;
			}
		}

		#endregion
	}
}
