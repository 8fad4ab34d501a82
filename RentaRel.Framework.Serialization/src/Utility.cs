using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.Common;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Serialization
{
	/// <summary> Klasa pomocnicza </summary> 
	public static class Utility
	{
		/// <summary>
		/// Namespace używany do serializacji i deserializacji atrybutowej.
		/// </summary>
		public const String XML_UTILITY_NAMESPACE = "http://rentarel.example/SerializationModule/Xml";

		/// <summary>
		/// Nazwa atrybutu, w którym będzie zekodowany typ serializowanego/deserializowanego właściwego obiektu.
		/// </summary>
		public const String TYPE_ATTRIBUTE_NAME = "type";

		/// <summary>
		/// Nazwa atrybutu informującego, czy dany element jest pusty w XMLu.
		/// </summary>
		public const String NULL_ATTRIBUTE_NAME = "isNull";

		/// <summary>Sprawdza czy podana informacja o membrze wskazuje na to że serializowana kolekcja. Jest dozwolone że dany typ implementuje <see cref="ICollection{T}"/> oraz <see cref="IList"/></summary>
		/// <param name="a_memberInfoWrapper"> informacja o membrze danego typu </param> 
		/// <returns> true jeżeli podany element jest kolekcją </returns> 
		public static Boolean IsCollection(this MemberInfoWrapper a_memberInfoWrapper)
		{
			// Arrays, IList and ICollection<T> count as collections; any other ICollection is
			// rejected with an exception instead of returning false.
			Type l_type = a_memberInfoWrapper.GetSerializedType;

			if (IsArray(l_type) || IsList(l_type) || IsGenericCollection(l_type))
				return true;

			if(IsCollection(l_type))
				throw new SerializationException(a_memberInfoWrapper.GetSerializedType, a_memberInfoWrapper.Name, "Można serializować tylko kolekcje będące: tablicami lub pochodnymi typów ICollection<> i IList");

			return false;
		}

		/// <summary>Sprawdza czy dany typ implementuje <see cref="ICollection{T}"/> </summary>
		public static Boolean IsGenericCollection(Type a_type)
		{
			// Matched by interface name, so an ICollection`1 from another namespace would also
			// match.
			return a_type.GetInterface(typeof (ICollection<>).Name) != null || (a_type.IsGenericType && a_type.GetGenericTypeDefinition() == typeof(ICollection<>));
		}

		/// <summary> Sprawdza czyd dany typ wyprowadzony z <see cref="IList"/> </summary>
		public static Boolean IsList(Type a_type)
		{
			return a_type == typeof (IList) || a_type.GetInterface(typeof (IList).Name) != null;
		}

		/// <summary> Sprawdza czy dany typ wyprowadzony z <see cref="ICollection"/> </summary>
		public static Boolean IsCollection(Type a_type)
		{
			return a_type == typeof(ICollection) || a_type.GetInterface(typeof(ICollection).Name) != null;
		}

		/// <summary>Sprawdza czy dany typ jest typem tablicowym</summary>
		public static Boolean IsArray(Type a_type)
		{
			if (a_type.IsArray)
			{
				// Only single-dimension arrays are accepted; int[,] throws instead of returning
				// false.
				if (a_type.GetArrayRank() == 1)
					return true;
				throw new SerializationException(a_type, a_type.Name, "Nie można serializować tablic wielowymiarowych.");
			}
			return false;
		}

		/// <summary> informuje czy podana informacja o membrze opisuje właściwość, pole lub funkcję </summary> 
		/// <param name="a_memberInfoWrapper"> informacja o membrze danego typu </param> 
		/// <returns> true jeżeli podany element jest polem lub funkcją </returns> 
		public static Boolean IsMember(this MemberInfoWrapper a_memberInfoWrapper)
		{
			switch (a_memberInfoWrapper.MemberType)
			{
				case MemberTypes.Field:
				case MemberTypes.Method:
				case MemberTypes.Property:
					return true;
				default:
					return false;
			}
		}

		/// <summary> informuje czy podana informacja o membrze opisuje typ</summary> 
		/// <param name="a_memberInfoWrapper"> informacja o membrze danego typu </param> 
		/// <returns> true jeżeli podany element jest typem </returns> 
		public static Boolean IsType(MemberInfoWrapper a_memberInfoWrapper)
		{
			switch (a_memberInfoWrapper.MemberType)
			{
				case MemberTypes.TypeInfo:
				case MemberTypes.NestedType:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Sprawdza czy dany członek ma być serializowany.
		/// </summary>
		/// <param name="a_memberInfoWraper"> informacja o membrze danego typu </param> 
		/// <returns> true jeżeli podany element jest serializowany - w przeciwnym przypadku false </returns> 
		public static Boolean CanSerializeMember(MemberInfoWrapper a_memberInfoWraper)
		{
			// Custom members are always serializable.
			if(a_memberInfoWraper.MemberType == MemberTypes.Custom)
				return true;
			
			if (a_memberInfoWraper.MemberType == MemberTypes.Field)
			{
				FieldInfo l_fieldInfo = (FieldInfo)a_memberInfoWraper;
				// Protected and private fields are excluded; internal ones are included.
				return l_fieldInfo.IsAssembly || l_fieldInfo.IsPublic;
			}
			
			if (a_memberInfoWraper.MemberType == MemberTypes.Property)
			{
				// Visibility is decided by the getter alone; a property without a getter is never
				// serialized.
				MethodInfo l_getSetMethod = ((PropertyInfo)a_memberInfoWraper).GetGetMethod(true);
				if (l_getSetMethod != null)
					return l_getSetMethod.IsAssembly || l_getSetMethod.IsPublic;
			}
			
			return false;
		}

		/// <summary>
		/// Sprawdza czy podana metoda wyznacza metodę odpowiadającą sygnaturze funkcji wykorzystywanej w cosntruktorze lub <see cref="System.Runtime.Serialization.OnDeserializedAttribute"/>
		/// </summary>
		/// <param name="a_methodInfo">metoda, która ma być sprawdzona</param>
		/// <returns>true jeżeli metoda ma odpowiedznią sygnaturę - w przeciwnym przypadki wyrzucany wyjątek <see cref="SerializationException"/></returns>
		public static Boolean IsMethodMatchOnDeserializedFunctionSignature(MethodInfo a_methodInfo)
		{
			if (a_methodInfo == null)
				throw new ArgumentNullException("a_methodInfo");
			// Checks run in order: private, non-generic, void return, then exactly one
			// IEnumerable<String> parameter.
			if(!a_methodInfo.IsPrivate)
				throw new SerializationException(a_methodInfo.DeclaringType, a_methodInfo.Name, "Funkcja z atrybutem OnDeserializedAttribute powinna być prywatna.");
			if(a_methodInfo.IsGenericMethod)
				throw new SerializationException(a_methodInfo.DeclaringType, a_methodInfo.Name, "Funkcja z atrybutem OnDeserializedAttribute nie powinna być generyczna.");
			if (a_methodInfo.ReturnType != typeof(void))
				throw new SerializationException(a_methodInfo.DeclaringType, a_methodInfo.Name, "Funkcja z atrybutem OnDeserializedAttribute nie powinna zwracać warości.");
			ParameterInfo[] l_parameters = a_methodInfo.GetParameters();
			if (l_parameters.Length == 1)
				return l_parameters[0].ParameterType == typeof (IEnumerable<String>);
			throw new SerializationException(a_methodInfo.DeclaringType, a_methodInfo.Name, "Funkcja z atrybutem OnDeserializedAttribute nie posiada odpowiedniej sygnatury. Funkcja powinna posiadać sygnaturę private void NazwaFunkcji(IEnumerable<string>)");
		}

		/// <summary>
		/// Konwertuje kolekcję niegeneryczną do generycznej.
		/// </summary>
		/// <param name="a_enumerator">kolekcja do konwertowania</param>
		/// <typeparam name="T">typ elementów kolekcji docelowej</typeparam>
		/// <returns>Wartość skonwertowana</returns>
		public static IEnumerable<T> ConvertCollection<T>(IEnumerator a_enumerator)
		{
			// Copies eagerly: the whole source is enumerated before returning, and the first
			// element not of type T aborts the copy. A null element is never "is T", so it throws
			// too.
			Collection<T> l_collection = new Collection<T>();
			while (a_enumerator.MoveNext())
			{
				Object l_obj = a_enumerator.Current;
				if (l_obj is T)
					l_collection.Add((T) l_obj);
				else
					throw new InvalidCastException("Nie da się zrzutować na kolekcję podanego typu.");
			}
			return l_collection;
		}

		/// <summary>
		/// Dokonuje konwersji wartości, jeżeli dostępny jest autokonwerter dla podanej pary typów.
		/// </summary>
		/// <param name="a_typeFrom">Typ w docelowy wartości, którą ma być zrzutowana.</param>
		/// <param name="a_typeTo">Typ do skonwertowania.</param>
		/// <param name="a_value">Wartość do skonwertowania.</param>
		/// <returns>Wartość skonwertowana.</returns>
		public static Object AutoConvert(Type a_typeFrom, Type a_typeTo, Object a_value)
		{
			// A registered auto-converter takes precedence; without one Convert.ChangeType is
			// used, which requires IConvertible for a non-null value.
			Func<Object, Object> l_converter = XmlSerializersConfiguration.GetAutoConverter(a_typeFrom, a_typeTo);
			if (l_converter == null)
				return Convert.ChangeType(a_value, a_typeTo);
			return l_converter(a_value);
		}
	}
}
