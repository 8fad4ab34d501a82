using System;
using System.Collections.Generic;
using System.Reflection;
using RentaRel.Framework.Serialization.Common;

namespace RentaRel.Framework.Serialization
{
	/// <summary>
	/// Metody rozszerzające typy z namespace System.Reflection.
	/// </summary>
	public static class ReflectionExtensions
	{
		/// <summary> Zwraca typ serializowany i deserializowany dla podanego <see cref="MemberInfo"/>. Dla pola jest to <see cref="FieldInfo.FieldType"/>, dla propercji - <see cref="PropertyInfo.PropertyType"/>, a dla metody - <see cref="MethodInfo.ReturnType"/> </summary>
		/// <param name="a_memberInfo"> Składowa klasy, której wartość jest serializowana/dezerializowana </param> 
		/// <returns> typ serializowany/deserializowany </returns> 
		public static System.Type GetSerializedType(this MemberInfo a_memberInfo)
		{
			// Type members are returned as themselves, so a type handled as a member serializes as
			// its own type.
			switch (a_memberInfo.MemberType)
			{
				case System.Reflection.MemberTypes.Field: return ((FieldInfo)a_memberInfo).FieldType;
				case System.Reflection.MemberTypes.Property: return ((PropertyInfo)a_memberInfo).PropertyType;
				case System.Reflection.MemberTypes.Method: return ((MethodInfo)a_memberInfo).ReturnType;
				case System.Reflection.MemberTypes.TypeInfo: return (Type)a_memberInfo;
				case System.Reflection.MemberTypes.NestedType: return (Type)a_memberInfo;
				// Events, constructors and custom members reach this branch.
				default: throw new System.InvalidOperationException("Nie można pobrać typu serializowanego dla membera typu " + a_memberInfo.MemberType);
			}
		}

		/// <summary> Wyznacza typ elementów niegenerycznej kolekcji. </summary> 
		/// <param name="a_collectionType"> typ niegenerycznej kolekcji </param> 
		/// <returns> typ elementów kolekcji </returns> 
		public static Type GetElementTypeExt(this Type a_collectionType)
		{
			// Arrays take precedence over ICollection<T>, so string[] yields string.
			if (a_collectionType.IsArray)
				return a_collectionType.GetElementType();

            // GetInterface matches by the name "ICollection`1"; if a type implements it for
            // several T, the call throws AmbiguousMatchException.
            Type l_type = a_collectionType.GetInterface(typeof(ICollection<>).Name);
            if (l_type != null)
                return l_type.GetGenericArguments()[0];
			// GetInterface does not return the interface itself, so the open interface type is
			// checked separately.
			if (a_collectionType.IsGenericType && a_collectionType.GetGenericTypeDefinition() == typeof(ICollection<>))
				return a_collectionType.GetGenericArguments()[0];

			// Non-generic IList gives no element type, so elements are read as object.
			if (a_collectionType == typeof(System.Collections.IList) || a_collectionType.GetInterface(typeof(System.Collections.IList).Name) != null)
				return typeof(object);

			throw new SerializationException(a_collectionType, a_collectionType.Name, "Błąd krytyczny! Nastąpił błąd podczas wyznaczania typu elementów kolekcji. Serializacja obejmuje kolekcje, które są pochodnymi typów: ICollection<>, IList, Array");
		}

		/// <summary>
		/// Zwraca sekwencję atrybutów typu <typeparamref name="T"/>
		/// dla atrybutów typu <typeparamref name="T"/>
		/// </summary>
		/// <typeparam name="T">Typ atrybutu</typeparam>
		/// <param name="a_attributeProvider">Provider atrybutów</param>
		/// <param name="a_inherit">czy uwzględniać atrybuty dziedziczone</param>
		/// <returns>Zwraca sekwencję obiektów atrybutów danego typu 
		/// dla podanego provadera</returns>
		public static IEnumerable<T> GetCustomAttributes<T>(this System.Reflection.ICustomAttributeProvider a_attributeProvider, bool a_inherit = false)
		{
			// A null provider yields an empty sequence instead of throwing.
			if (a_attributeProvider == null)
				yield break;
			object[] l_attributes = a_attributeProvider.GetCustomAttributes(typeof (T), a_inherit);
			foreach (var l_attribute in l_attributes)
				yield return (T) l_attribute;
		}

		/// <summary>
		/// Zwraca metodę instacyjną o podanej nazwie i podanym zestawie argumentów.
		/// </summary>
		/// <param name="a_type">Typ, dla którego szukamy metody.</param>
		/// <param name="a_name">Nazwa metody</param>
		/// <param name="a_argumentTypes">Zestaw argumentów metody</param>
		/// <returns>Zwraca metodę lub null jeżeli nie będzie znaleziona.</returns>
		public static MethodInfo GetInstanceMethod(this Type a_type, string a_name, params Type[] a_argumentTypes)
		{
			// Includes non-public methods; passing no argument types matches only parameterless
			// overloads.
			return a_type.GetMethod(a_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, a_argumentTypes,
				null);
		}

		/// <summary>
		/// Zwraca metodę statyczną o podanej nazwie i podanym zestawie argumentów.
		/// </summary>
		/// <param name="a_type">Typ, dla którego szukamy metody.</param>
		/// <param name="a_name">Nazwa metody</param>
		/// <param name="a_argumentTypes">Zestaw argumentów metody</param>
		/// <returns>Zwraca metodę lub null jeżeli nie będzie znaleziona.</returns>
		public static MethodInfo GetStaticMethod(this Type a_type, string a_name, params Type[] a_argumentTypes)
		{
			return a_type.GetMethod(a_name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, a_argumentTypes,
				null);
		}

		/// <summary>
		/// Zwraca propercjś instacyjną o podanej nazwie, o podanym zestawie argumentów i danym typie zwracanym.
		/// </summary>
		/// <param name="a_type">Typ, dla którego szukamy metody.</param>
		/// <param name="a_name">Nazwa metody</param>
		/// <param name="a_returnType">Typ zwracany przez propercję.</param>
		/// <param name="a_argumentTypes">Zestaw argumentów metody</param>
		/// <returns>Zwraca propercję lub null jeżeli nie będzie znaleziona.</returns>
		public static PropertyInfo GetInstanceProperty(this Type a_type, string a_name, Type a_returnType, params Type[] a_argumentTypes)
		{
			// The return type is part of the match, so a property of a different type gives null.
			return a_type.GetProperty(a_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, a_returnType, a_argumentTypes,
				null);
		}
	}//class

}//namespace
