/*
 * Resolves once, in static field initializers, the reflection handles that emitted IL calls into,
 * such as the SerializationContext writer getter used with OpCodes.Call. The Func-typed properties
 * instead pick a closed generic type or an overload from the caller's Type, and repeat the
 * reflection lookup on every invocation. Split is a public static method so that emitted code can
 * call it through CommonMethods_Split. A lookup that throws in any field initializer makes the
 * whole class fail to initialize on first use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using RentaRel.Framework.Serialization.Common;
using RentaRel.Framework.Serialization.Deserialization;
using RentaRel.Framework.Serialization.PlugIns;
using RentaRel.Framework.Serialization.PlugIns.API;

namespace RentaRel.Framework.Serialization.Serialization
{
  public static class CommonMethods
  {

    public static void TestMethod(Object a_o)
    {
    }

    /// <summary>
    /// TestMethod has an empty body, so a call emitted through this handle pops one Object argument
    /// and has no other effect.
    /// </summary>
    public static readonly MethodInfo TEST_METHOD = typeof(CommonMethods).GetStaticMethod("TestMethod", typeof (Object));
    public static readonly ConstructorInfo ArrayList_Ctor = typeof(ArrayList).GetConstructor(Type.EmptyTypes);
    /// <summary>
    /// GetConstructor matches these exact parameter types and returns null rather than throwing
    /// when none matches, so a changed constructor signature leaves the field null and fails only
    /// once emitted code uses it.
    /// </summary>
    public static readonly ConstructorInfo DeserializeContext_Ctor = typeof(DeserializeContext).GetConstructor(new[] { typeof(MemberDescriptor), typeof(DeserializationContext), typeof(ICustomAttributeProvider) });
    public static readonly ConstructorInfo GetDataContext_Ctor = typeof(GetDataContext).GetConstructor(new[] { typeof(object), typeof(MemberDescriptor), typeof(IList<object>) });
    public static readonly ConstructorInfo SetDataContext_Ctor = typeof(SetDataContext).GetConstructor(new[] { typeof(object), typeof(MemberDescriptor), typeof(DataBag) });
    public static readonly ConstructorInfo SerializeContext_Ctor = typeof(SerializeContext).GetConstructor(new[] { typeof(object), typeof(MemberDescriptor), typeof(SerializationContext), typeof(ICustomAttributeProvider) });


    /// <summary>
    /// GetProperty returns null for a missing property, and GetGetMethod then throws inside the
    /// type initializer; GetGetMethod also returns only a public getter.
    /// </summary>
    public static readonly MethodInfo BaseContext_DescriptorGetter = typeof(BaseContext).GetProperty("Descriptor").GetGetMethod();
    public static readonly MethodInfo BaseContext_ExtensionsGetter = typeof(BaseContext).GetProperty("Extensions").GetGetMethod();
    public static readonly MethodInfo BaseContext_GetMethodLevelObject = typeof(BaseContext).GetInstanceMethod("GetMethodLevelObject", typeof (string));
    /// <summary>
    /// GetMethod by name alone throws AmbiguousMatchException if the type has overloads of that
    /// name, so this and the other name-only lookups depend on there being a single method of each
    /// name.
    /// </summary>
    public static readonly MethodInfo BaseContext_GetSerializationProvider = typeof(BaseContext).GetMethod("GetSerializationProvider");
    public static readonly MethodInfo DataBag_Contains = typeof(DataBag).GetInstanceMethod("Contains", typeof (string));
    public static readonly MethodInfo DataBag_Store = typeof(DataBag).GetMethod("Store");
    public static readonly MethodInfo DataBag_Load = typeof(DataBag).GetMethod("Load");
    public static readonly MethodInfo DataBag_LoadFirst = typeof(DataBag).GetMethod("LoadFirst");
    public static readonly MethodInfo DeserializationContext_DataBagGetter = typeof(DeserializationContext).GetProperty("DataBag").GetGetMethod();
    public static readonly MethodInfo DeserializationContext_Deserialize = typeof(DeserializationContext).GetInstanceMethod("Deserialize", typeof (Type), typeof (ICustomAttributeProvider));
    public static readonly MethodInfo DeserializationContext_ReaderGetter = typeof(DeserializationContext).GetProperty("Reader").GetGetMethod();
    public static readonly MethodInfo ICollection_CountGetter = typeof(ICollection).GetProperty("Count").GetGetMethod();
    public static readonly MethodInfo IEnumerable_GetEnumerator = typeof(IEnumerable).GetMethod("GetEnumerator");
    public static readonly MethodInfo IEnumerator_CurrentGetter = typeof(IEnumerator).GetProperty("Current").GetGetMethod();
    public static readonly MethodInfo IEnumerator_MoveNext = typeof(IEnumerator).GetMethod("MoveNext");
    public static readonly MethodInfo IExtensionContainer_Resolve = typeof(IExtensionContainer).GetInstanceMethod("Resolve", typeof (Type));
    public static readonly MethodInfo IList_Add = typeof(IList).GetInstanceMethod("Add", typeof (Object));
    public static readonly MethodInfo ISerializationProviderRT_SerializeData = typeof(ISerializationProviderRT).GetMethod("Serialize");
    public static readonly MethodInfo ISerializationProviderRT_DeserializeData = typeof(ISerializationProviderRT).GetMethod("Deserialize");
    public static readonly MethodInfo MemberDescriptor_MemberInfoExGetter = typeof(MemberDescriptor).GetProperty("MemberInfoWrapper").GetGetMethod();
    public static readonly MethodInfo SerializationContext_Serialize = typeof(SerializationContext).GetInstanceMethod("Serialize", typeof (Object), typeof (ICustomAttributeProvider));
    public static readonly MethodInfo SerializationContext_WriterGetter = typeof(SerializationContext).GetProperty("Writer").GetGetMethod();
    /// <summary>
    /// C# indexers compile to a property named Item, so this is the getter of ClassDescriptor's
    /// indexer; a second indexer overload would make GetProperty ambiguous.
    /// </summary>
    public static readonly MethodInfo SerializationDescriptor_IndexerGetter = typeof(ClassDescriptor).GetProperty("Item").GetGetMethod();
    public static readonly MethodInfo String_Split = typeof(String).GetInstanceMethod("Split", typeof (String[]), typeof (StringSplitOptions));
    public static readonly MethodInfo XmlConvert_EncodeLocalName = typeof(XmlConvert).GetStaticMethod("EncodeLocalName", typeof (String));
    public static readonly MethodInfo XmlConvert_DecodeName = typeof(XmlConvert).GetStaticMethod("DecodeName", typeof (String));
    /// <summary>
    /// These XmlReader_ handles resolve on XmlBufferedReader, so emitted calls through them need an
    /// XmlBufferedReader on the stack as the instance.
    /// </summary>
    public static readonly MethodInfo XmlReader_GetAttribute = typeof(XmlBufferedReader).GetInstanceMethod("GetAttribute", typeof(String), typeof(String));
    public static readonly MethodInfo SerializerConfiguration_GetAttributeBuildInSerializer = typeof(XmlSerializersConfiguration).GetStaticMethod("GetAttributeBuildInSerializer", typeof(XmlBufferedReader), typeof(String));
    public static readonly MethodInfo XmlReader_HasAttributes = typeof(XmlBufferedReader).GetInstanceProperty("HasAttributes", typeof(Boolean), Type.EmptyTypes).GetGetMethod();
    public static readonly MethodInfo XmlReader_IsEmptyElementGetter = typeof(XmlBufferedReader).GetProperty("IsEmptyElement").GetGetMethod();
    public static readonly MethodInfo XmlReader_IsStartElement = typeof(XmlBufferedReader).GetInstanceMethod("IsStartElement");
    public static readonly MethodInfo XmlReader_ItemGetter = typeof(XmlBufferedReader).GetInstanceProperty("Item", typeof(String), typeof(String)).GetGetMethod();
    public static readonly MethodInfo XmlReader_NameGetter = typeof(XmlBufferedReader).GetProperty("Name").GetGetMethod();
    public static readonly MethodInfo XmlReader_NodeTypeGetter = typeof(XmlBufferedReader).GetProperty("NodeType").GetGetMethod();
    public static readonly MethodInfo XmlReader_ReadEndElement = typeof(XmlBufferedReader).GetInstanceMethod("ReadEndElement");
    public static readonly MethodInfo XmlReader_ReadStartElement = typeof(XmlBufferedReader).GetInstanceMethod("ReadStartElement");
    public static readonly MethodInfo XmlReader_ReadStartElementWithNamespace = typeof(XmlBufferedReader).GetInstanceMethod("ReadStartElement", typeof(String), typeof(String));
    public static readonly MethodInfo XmlReader_ReadString = typeof(XmlBufferedReader).GetInstanceMethod("ReadString");
    public static readonly MethodInfo XmlReader_ReadOuterXml = typeof(XmlBufferedReader).GetInstanceMethod("ReadOuterXml");
    public static readonly MethodInfo XmlReader_Skip = typeof(XmlBufferedReader).GetInstanceMethod("Skip");
    public static readonly MethodInfo XmlReader_Return = typeof(XmlBufferedReader).GetInstanceMethod("Return");
    public static readonly MethodInfo XmlReader_GetBufferedContent = typeof(XmlBufferedReader).GetInstanceMethod("GetBufferedContent");

    /// <summary>
    /// Three-string overload of XmlWriter.WriteAttributeString, taking local name, namespace and
    /// value in that order.
    /// </summary>
    public static readonly MethodInfo XmlWriter_WriteAttributeString = typeof(XmlWriter).GetInstanceMethod("WriteAttributeString", typeof(String), typeof(String), typeof (String));
    public static readonly MethodInfo SerializerConfiguration_WriteAttributeStringBuildInSerializer = typeof(XmlSerializersConfiguration).GetStaticMethod("WriteAttributeStringBuildInSerializer", typeof(XmlWriter), typeof(String), typeof(String));
    public static readonly MethodInfo XmlWriter_WriteEndElement = typeof(XmlWriter).GetInstanceMethod("WriteEndElement");
    public static readonly MethodInfo XmlWriter_WriteStartElement = typeof(XmlWriter).GetInstanceMethod("WriteStartElement", typeof(String));
    public static readonly MethodInfo XmlWriter_WriteStartElementWithNamespace = typeof(XmlWriter).GetInstanceMethod("WriteStartElement", typeof(String), typeof(String));
    public static readonly MethodInfo XmlWriter_WriteString = typeof(XmlWriter).GetInstanceMethod("WriteString", typeof(String));
    /// <summary>
    /// A static method that takes the writer first, so emitted code calls it with the same stack
    /// shape, writer then string, as the instance XmlWriter_WriteString above.
    /// </summary>
    public static readonly MethodInfo XmlWriter_WriteString2 = typeof(XmlSerializersConfiguration).GetStaticMethod("WriteString", typeof(XmlWriter), typeof(String));

    /// <summary>
    /// Each get returns a new lambda, and each invocation repeats the lookup; the Type picks the
    /// single-parameter overload, so typeof(Int32) yields Console.WriteLine(Int32).
    /// </summary>
    public static Func<Type, MethodInfo> Console_WriteLine
    {
      get
      {
        return a_t => typeof (System.Console).GetStaticMethod("WriteLine", a_t);
      }
    }

    public static Func<Type, MethodInfo> Console_Write
    {
      get
      {
        return a_t => typeof (System.Console).GetStaticMethod("Write", a_t);
      }
    }

    /// <summary>
    /// For a_t = typeof(String) this yields the parameterless constructor of List&lt;String&gt;.
    /// </summary>
    public static Func<Type, ConstructorInfo> List_Ctor
    {
      get { return a_t => typeof (List<>).MakeGenericType(a_t).GetConstructor(Type.EmptyTypes); }
    }

    public static Func<Type, MethodInfo> ICollectionGeneric_Add
    {
      // Add is looked up on ICollection<a_t> with parameter a_t, e.g.
      // ICollection<Int32>.Add(Int32).
      get { return a_t => typeof (ICollection<>).MakeGenericType(a_t).GetInstanceMethod ("Add", a_t); }
    }

    public static Func<Type, MethodInfo> IEnumerableGeneric_GetEnumerator
    {
      // GetMethod and GetProperty on an interface type see only that interface's own members, so
      // these find the generic GetEnumerator and Current without clashing with the non-generic
      // ones from IEnumerable and IEnumerator; MoveNext is declared only on IEnumerator, which is
      // why IEnumerator_MoveNext is a separate handle.
      get { return a_t => typeof (IEnumerable<>).MakeGenericType(a_t).GetMethod("GetEnumerator"); }
    }

    public static Func<Type, MethodInfo> IEnumeratorGeneric_CurrentGetter
    {
      get { return a_t => typeof (IEnumerator<>).MakeGenericType(a_t).GetProperty("Current").GetGetMethod(); }
    }

    public static Func<Type, MethodInfo> NullableGeneric_HasValueGetter
    {
      // a_t is the underlying value type, e.g. typeof(Int32) gives Nullable<Int32>.HasValue;
      // MakeGenericType throws ArgumentException for a reference type because of Nullable's struct
      // constraint.
      get { return a_t => typeof (Nullable<>).MakeGenericType(a_t).GetInstanceProperty("HasValue", typeof(Boolean), Type.EmptyTypes).GetGetMethod(); }
    }

    public static readonly MethodInfo CommonMethods_Split = typeof(CommonMethods).GetStaticMethod("Split", typeof (String));
    /// <summary>
    /// Paired with Ldtoken in emitted IL, this turns a type token into a Type object, as typeof
    /// does in C#.
    /// </summary>
    public static readonly MethodInfo Type_GetTypeFromHandle = typeof(Type).GetStaticMethod("GetTypeFromHandle", typeof (System.RuntimeTypeHandle));

    /// <summary>
    /// Empty entries are kept: "a,,b" gives three items with an empty middle one, and "" gives a
    /// single empty string; a null argument throws NullReferenceException.
    /// </summary>
    public static string[] Split(string a_str)
    {
      return a_str.Split(new[] { "," }, StringSplitOptions.None);
    }

    public static Func<Type, MethodInfo> Utility_ConvertCollection
    {
      get
      {
        // Closes the generic ConvertCollection(IEnumerator) over a_t; MakeGenericMethod throws if
        // that method is not a generic method definition with exactly one type parameter.
        return a_t => typeof (Utility).GetStaticMethod("ConvertCollection", typeof (IEnumerator)).MakeGenericMethod(a_t);
      }
    }
  }
}
