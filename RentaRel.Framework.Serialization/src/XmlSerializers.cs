/*
 * Builds three ready-made XML serializers that differ only in two flags passed to
 * BuildDefaultRepository: whether only writable properties are seen and whether only public
 * members are seen. Each serializer pairs one plug-in repository builder, filled with data,
 * serialization, order, type-manager and constructor providers, with an extension container
 * holding two element-name caches. The nested XmlSerializer feeds that same builder and container
 * to both its Serializer and its Deserializer. The static constructor subscribes to the
 * configuration's ClearCache event and rebuilds all three instances, so code that keeps an old
 * reference keeps the old serializer.
 */
using System;
using System.Collections.Generic;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.Deserialization;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.Common;
using RentaRel.Framework.Serialization.PlugIns.Repository;
using static RentaRel.Framework.Serialization.PlugIns.SimpleExtensionContainer;
using RentaRel.Framework.Serialization.PlugIns.Xml;
using RentaRel.Framework.Serialization.Serialization;

namespace RentaRel.Framework.Serialization
{
	/// <summary>Reprezentuje wszystkie dostępne instancje serializera-deserializera.</summary>
	public static class XmlSerializers
	{
		/// <summary>Serializer domyślny - stworzony do wszelkich zastosowań zarówno do serializacji własnych typów jak i do serializacji typów spoza framworka.
		/// Obsługuje listę standardowych wyjątków zawartych w autokonwerterach.</summary>
		public static IXmlSerializer Default { get; private set; } = new XmlSerializer(BuildDefaultRepository(true, false), BuildDefaultContainer());

		/// <summary>Serializer dla typów zgodnych z .NET - serializer ten wspiera wszystkie funkcje serializacyjne oferowane przez .NET.
		/// Uwzględnione jest także zachowanie analogiczne względem: <see cref="SerializableFieldAttribute"/> oraz <see cref="NonSerializedAttribute"/></summary>
		public static IXmlSerializer NetCompliant { get; private set; } = new XmlSerializer(BuildDefaultRepository(true, true), BuildDefaultContainer());
		
		/// <summary>Serializer - jest podobny do serializera domyślnego, ale "widzi" wszystkie propercje (w tym read only).</summary>
		public static IXmlSerializer WithReadOnlyPropertiesSerializationEnabled { get; private set; } = new XmlSerializer(BuildDefaultRepository(false, false), BuildDefaultContainer());

		/// <summary>
		/// Runs after the property initializers above, so the handler only replaces instances that
		/// already exist; the handler is attached once per application domain.
		/// </summary>
		static XmlSerializers()
		{
			XmlSerializersConfiguration.ClearCache += () =>
			{
				// The flag pairs here must match the initializers above, otherwise a cache clear
				// would silently change how each public serializer behaves.
				Default = new XmlSerializer(BuildDefaultRepository(true, false), BuildDefaultContainer());
				NetCompliant = new XmlSerializer(BuildDefaultRepository(true, true), BuildDefaultContainer());
				WithReadOnlyPropertiesSerializationEnabled = new XmlSerializer(BuildDefaultRepository(false, false), BuildDefaultContainer());
			};
		}

		/// <summary>
		/// Default passes (true, false), NetCompliant (true, true) and
		/// WithReadOnlyPropertiesSerializationEnabled (false, false). onlyPublic reaches every
		/// field and property provider, while a_onlyWritableProperties reaches only the main
		/// property provider.
		/// </summary>
		private static PlugInRepository.Builder BuildDefaultRepository(bool a_onlyWritableProperties, bool onlyPublic)
		{
			PlugInRepository.Builder l_plugInRepositoryBuilder = new PlugInRepository.Builder();

			// procesory typów wartościowych
			FieldDataProvider l_fieldDataValueTypeProvider = new FieldDataProvider { EnablePolymorphicMode = true, OnlyPublic = onlyPublic };
			// Only this provider honours a_onlyWritableProperties, so with false read-only
			// properties become visible too.
			PropertyDataProvider l_propertyDataValueTypeProvider = new PropertyDataProvider { EnablePolymorphicMode = true, OnlyWritable = a_onlyWritableProperties, OnlyPublic = onlyPublic };
			// Always sees read-only properties, because the types it serves (KeyValuePair and
			// Tuple) expose their values through read-only properties filled by the constructor.
			PropertyDataProvider l_propertyDataProviderForConstructorArguments = new PropertyDataProvider { EnablePolymorphicMode = true, OnlyWritable = false, OnlyPublic = onlyPublic };

			// procesory typów referencyjnych
			CollectionDataProviderCT l_fieldCollectionProvider = new CollectionDataProviderCT(new FieldDataProvider { EnablePolymorphicMode = false, OnlyPublic = onlyPublic });
			// Collection providers wrap member providers with polymorphic mode off, unlike the
			// value providers above, which have it on.
			CollectionDataProviderCT l_propertyCollectionProvider = new CollectionDataProviderCT(new PropertyDataProvider { EnablePolymorphicMode = false, OnlyPublic = onlyPublic });

			// zwalnianie zasobów
			CollectionDataProviderCT l_disposeCollectionProvider = new CollectionDataProviderCT(new NullDataProvider());
			// Both disposal providers wrap a NullDataProvider; the comma variant differs only by
			// the extra IsXmlCommaArrayCollection check in its predicate below.
			CommaCollectionDataProvider l_disposeCommaCollectionProvider = new CommaCollectionDataProvider(new NullDataProvider());

			// procesory pod serializację atrybutową <XMLELEMENT>
			XmlElementSerializationProviderCT l_xmlElementSerializationProviderCT = new XmlElementSerializationProviderCT();

			// procesory pod serializację atrybutową <XMLATTRIBUTE>
			XmlAttributeSerializationProviderCT l_xmlAttributeSerializationProviderCT = new XmlAttributeSerializationProviderCT();

			// procesory pod <XMLSERIALIZATIONORDERPROVIDER>
			XmlSerializationOrderProvider l_orderProvider = new XmlSerializationOrderProvider();

			// procesor pod obsługę kolekcji typów referencyjych
			XmlCollectionItemSerializationProviderCT l_xmlCollectionItemSerializationProviderCT = new XmlCollectionItemSerializationProviderCT();

			// rejestrulemy procesory odpowiedzialne za dostarczanie metadanych dla członków i typów serializowanych/deserializowanych 
			l_plugInRepositoryBuilder.DataProviders.Register(new ReadStartElementDataProviderCT(), ActivityKind.Deserialization, null);
			// Predicates receive the member wrapper and its attribute provider; this one and the
			// next both accept type members, and this one is registered first with the narrower
			// condition.
			l_plugInRepositoryBuilder.DataProviders.Register(l_disposeCommaCollectionProvider, ActivityKind.Serialization, (a_m, a_ap) => Utility.IsType(a_m) && XmlUtility.IsXmlCommaArrayCollection(a_ap));
			l_plugInRepositoryBuilder.DataProviders.Register(l_disposeCollectionProvider, ActivityKind.Serialization, (a_m, a_ap) => Utility.IsType(a_m));
			l_plugInRepositoryBuilder.DataProviders.Register(new CollectionDataProviderCTForDeserializationNested(), ActivityKind.Deserialization, (a_m, a_ap) => Utility.IsType(a_m));
			// Field and property collection providers share the same IsXmlElementCollection
			// predicate and serve both directions.
			l_plugInRepositoryBuilder.DataProviders.Register(l_fieldCollectionProvider, ActivityKind.Serialization | ActivityKind.Deserialization, (a_m, a_ap) => XmlUtility.IsXmlElementCollection(a_m));
			l_plugInRepositoryBuilder.DataProviders.Register(l_propertyCollectionProvider, ActivityKind.Serialization | ActivityKind.Deserialization, (a_m, a_ap) => XmlUtility.IsXmlElementCollection(a_m));

			l_plugInRepositoryBuilder.DataProviders.Register(l_fieldDataValueTypeProvider, ActivityKind.Serialization | ActivityKind.Deserialization, null);
			// Registered between the field provider and the general property provider; the method
			// group resolves to the (MemberInfoWrapper, ICustomAttributeProvider) overload, which
			// tests the member's declaring type.
			l_plugInRepositoryBuilder.DataProviders.Register(l_propertyDataProviderForConstructorArguments, ActivityKind.Serialization | ActivityKind.Deserialization, IsDeserializedByConstructor);
			l_plugInRepositoryBuilder.DataProviders.Register(l_propertyDataValueTypeProvider, ActivityKind.Serialization | ActivityKind.Deserialization, null);

			// rejestrujemy pod serializację/deserialzację atrybutową
			l_plugInRepositoryBuilder.SerializationProviders.Register(new ReadStartElementSerializationProviderCT(), ActivityKind.Deserialization, null);
			// Compile-time providers are registered as ready instances, and the three run-time
			// providers below are registered as factories in singleton mode with each class's
			// static CanHandle as the predicate.
			l_plugInRepositoryBuilder.SerializationProviders.Register(new XmlCommaCollectionSerializationProvider(), ActivityKind.Serialization | ActivityKind.Deserialization, null);
			l_plugInRepositoryBuilder.SerializationProviders.Register(l_xmlCollectionItemSerializationProviderCT, ActivityKind.Serialization | ActivityKind.Deserialization, null);
			l_plugInRepositoryBuilder.SerializationProviders.Register(l_xmlElementSerializationProviderCT, ActivityKind.Serialization | ActivityKind.Deserialization, null);
			l_plugInRepositoryBuilder.SerializationProviders.Register(l_xmlAttributeSerializationProviderCT, ActivityKind.Serialization | ActivityKind.Deserialization, null);

			// rejestrulemy serializery odpowiedzialne za serializację poszczególnych elementów xml
			l_plugInRepositoryBuilder.SerializationProviders.Register(() => new XmlCollectionItemSerializationProviderRT(), RunTimePlugInInstantiationMode.Singleton, ActivityKind.Serialization | ActivityKind.Deserialization, XmlCollectionItemSerializationProviderRT.CanHandle);
			l_plugInRepositoryBuilder.SerializationProviders.Register(() => new XmlElementSerializationProviderRT(), RunTimePlugInInstantiationMode.Singleton, ActivityKind.Serialization | ActivityKind.Deserialization, XmlElementSerializationProviderRT.CanHandle);
			l_plugInRepositoryBuilder.SerializationProviders.Register(() => new XmlAttributeSerializationProviderRT(), RunTimePlugInInstantiationMode.Singleton, ActivityKind.Serialization | ActivityKind.Deserialization, XmlAttributeSerializationProviderRT.CanHandle);

			// rejestrujemy managerów typu
			l_plugInRepositoryBuilder.SerializationOrderProvider.Register(l_orderProvider);
			// XmlTypeMenagerDefault is the single type manager registered here.
			l_plugInRepositoryBuilder.TypeMenagerProvider.Register(new XmlTypeMenagerDefault());

			// metody inicjalizacji
			DefaultConstructorProvider l_defaultConstructorProvider = new DefaultConstructorProvider();
			ParametrizedConstructorProvider l_parametrizedConstructorProvider = new ParametrizedConstructorProvider();
			ArrayConstructorProvider l_arrayConstructorProvider = new ArrayConstructorProvider();

			ValueTypeDefaultConstructorProvider l_valueTypeDefaultConstructorProvider = new ValueTypeDefaultConstructorProvider();
			ValueTypeParametrizedConstructorProvider l_valueTypeParametrizedConstructorProvider = new ValueTypeParametrizedConstructorProvider();

			// rejestrujemy metody inicjalizujące
			l_plugInRepositoryBuilder.ConstructorProviders.Register(l_arrayConstructorProvider, null);
			// Here the method group binds to the Type overload. Within each kind, value types and
			// reference types, the parametrized provider is registered before the default one, and
			// the array provider comes first of all.
			l_plugInRepositoryBuilder.ConstructorProviders.Register(l_valueTypeParametrizedConstructorProvider, IsDeserializedByConstructor);
			l_plugInRepositoryBuilder.ConstructorProviders.Register(l_valueTypeDefaultConstructorProvider, null);
			l_plugInRepositoryBuilder.ConstructorProviders.Register(l_parametrizedConstructorProvider, IsDeserializedByConstructor);
			l_plugInRepositoryBuilder.ConstructorProviders.Register(l_defaultConstructorProvider, null);

			// zwracamy zbudowane "obiekty" repozytorium
			return l_plugInRepositoryBuilder;
		}

		/// <summary>
		/// True only for constructed generic types whose definition is KeyValuePair&lt;,&gt; or a
		/// Tuple of one to eight arguments. Example: Tuple&lt;int, string&gt; has definition
		/// Tuple&lt;,&gt; and gives true; List&lt;int&gt; and any non-generic type give false.
		/// </summary>
		private static Boolean IsDeserializedByConstructor(Type a_type)
		{
			if (a_type.IsGenericType)
			{
				Type l_genericTypeDefinition = a_type.GetGenericTypeDefinition();
				if (l_genericTypeDefinition == typeof(KeyValuePair<,>) ||
					l_genericTypeDefinition == typeof(Tuple<>) ||
					l_genericTypeDefinition == typeof(Tuple<,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,,,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,,,,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,,,,,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,,,,,,>) ||
					l_genericTypeDefinition == typeof(Tuple<,,,,,,,>))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adapts the type test to data-provider predicates. Example: the Item1 property of
		/// Tuple&lt;int, string&gt; has that tuple as its declaring type, so the result is true; a
		/// member without a declaring type gives false.
		/// </summary>
		private static Boolean IsDeserializedByConstructor(MemberInfoWrapper a_m, System.Reflection.ICustomAttributeProvider a_attributeProvider)
		{
			Type l_declaringType = a_m.DeclaringType;
			if (l_declaringType == null)
				return false;

			return IsDeserializedByConstructor(l_declaringType);
		}

		/// <summary>
		/// Registers both element-name caches, one of them specific to deserialization, in one
		/// container that the serializer and the deserializer then share.
		/// </summary>
		private static IExtensionContainer BuildDefaultContainer()
		{
			return new Builder().Register<XmlElementNamesCache>().Register<XmlElementNamesCacheForDeserialization>().Build();
		}

		/// <summary>
		/// Holds one Serializer and one Deserializer built from the same repository builder and
		/// extension container, and forwards every call to them.
		/// </summary>
		private sealed class XmlSerializer : IXmlSerializer
		{
			private readonly Serializer m_serializer;
			private readonly Deserializer m_deserializer;

			public XmlSerializer(PlugInRepository.Builder a_plugInRepositoryBuilder, IExtensionContainer a_extensionContainer)
			{
				m_serializer      = new Serializer(a_plugInRepositoryBuilder, a_extensionContainer);
				// WrapXmlReader is handed to the deserializer as its reader adapter.
				m_deserializer    = new Deserializer(a_plugInRepositoryBuilder, a_extensionContainer, WrapXmlReader);
			}

			private static object WrapXmlReader(object a_reader)
			{
				// The argument is cast to System.Xml.XmlReader, so passing any other object throws
				// InvalidCastException.
				return new XmlBufferedReader((System.Xml.XmlReader)a_reader);
			}

			/// <summary>
			/// Serializuje obiekt do xmla.
			/// </summary>
			/// <param name="a_obj">obiekt, który ma być przeserializowany.</param>
			/// <param name="a_writer">miejsce docelowe.</param>
			public void Serialize(Object a_obj, System.Xml.XmlWriter a_writer)
			{
				m_serializer.Serialize(a_obj, a_writer);
			}

			/// <summary>
			/// Przywraca obiekt z xmla.
			/// </summary>
			/// <param name="a_reader">źródło danych do wykorzystania.</param>
			/// <typeparam name="T">typ obiektu, który ma być wczytany.</typeparam>
			/// <returns>obiekt.</returns>
			public T Deserialize<T>(System.Xml.XmlReader a_reader)
			{
				// The deserializer returns object; the cast throws InvalidCastException if the
				// restored value is not a T.
				return (T)m_deserializer.Deserialize(typeof(T), a_reader);
			}

			/// <summary> Przywraca obiekt z xmla </summary> 
			/// <param name="a_reader"> źródło danych do wykorzystania </param> 
			/// <param name="a_type"> Typ, który ma być deserializowany </param> 
			/// <returns> obiekt </returns> 
			public Object Deserialize(System.Xml.XmlReader a_reader, Type a_type)
			{
				return m_deserializer.Deserialize(a_type, a_reader);
			}

			/// <summary>
			/// Serializuje obiekt do elementu nazwanego od typu, z nazwą typu w atrybucie "type".
			/// </summary>
			/// <param name="a_obj">obiekt, który ma być przeserializowany.</param>
			/// <param name="a_writer">miejsce docelowe.</param>
			public void SerializeWithType(Object a_obj, System.Xml.XmlWriter a_writer)
			{
				// A null a_obj throws NullReferenceException here, before anything is written.
				Type l_type = a_obj.GetType();
				// The element name is the short type name made XML-safe; for List<int> the name
				// List`1 becomes List_x0060_1.
				a_writer.WriteStartElement(System.Xml.XmlConvert.EncodeLocalName(l_type.Name));
				// The full type name written here is what DeserializeWithType later reads back to
				// choose the type.
				XmlSerializersConfiguration.WriteAttributeStringBuildInSerializer(a_writer, Utility.TYPE_ATTRIBUTE_NAME, XmlSerializersConfiguration.GetTypeName(l_type));
				// The object's own content is written inside the wrapper element, which is closed
				// only after it.
				m_serializer.Serialize(a_obj, a_writer);
				a_writer.WriteEndElement();
			}

			/// <summary>
			/// Przywraca obiekt z bieżącego elementu; typ wskazuje jego atrybut "type".
			/// </summary>
			/// <param name="a_reader">źródło danych do wykorzystania.</param>
			/// <returns>obiekt.</returns>
			public Object DeserializeWithType(System.Xml.XmlReader a_reader)
			{
				// The caller's reader is wrapped first, so MoveToContent and all later reads go
				// through the same buffered reader.
				XmlBufferedReader l_reader = new XmlBufferedReader(a_reader);
				// Skips the XML declaration, comments and whitespace so the attribute lookup runs
				// on the first element.
				l_reader.MoveToContent();
				string l_typeName = XmlSerializersConfiguration.GetAttributeBuildInSerializer(l_reader, Utility.TYPE_ATTRIBUTE_NAME);
				// Without the type attribute the type to restore cannot be chosen, so an
				// XmlException naming the element is thrown.
				if (l_typeName == null)
					throw new System.Xml.XmlException("Element '" + l_reader.Name + "' nie ma atrybutu z typem obiektu.");
				// The type name is resolved through the configuration and the buffered reader,
				// already on the element, is passed on.
				return m_deserializer.Deserialize(XmlSerializersConfiguration.GetType(l_typeName), l_reader);
			}

			/// <summary>
			/// Disposes the serializer first and then the deserializer; if the first call throws,
			/// the deserializer is not disposed.
			/// </summary>
			public void Dispose()
			{
				m_serializer.Dispose();
				m_deserializer.Dispose();
			}

		}
	}
}
