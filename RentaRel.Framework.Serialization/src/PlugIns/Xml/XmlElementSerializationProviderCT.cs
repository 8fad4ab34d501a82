// ReSharper disable MemberCanBePrivate.Global
namespace RentaRel.Framework.Serialization.PlugIns.Xml {
  using System;
  using System.Xml.Serialization;
  using System.Reflection;
  using System.Reflection.Emit;
  using System.Linq;

  using RentaRel.Framework.Serialization.Common;
  using RentaRel.Framework.Serialization.PlugIns.API;
  using RentaRel.Framework.Serialization.Serialization;

  /// <summary>
  /// Provider do serializacji i deserializacji elementów XML
  /// </summary>
  public class XmlElementSerializationProviderCT: XmlSerializationProviderCT {
    private const String EXPECTATION_TESTER_ID = "CDA11D51-0D8F-43E4-ADF5-FFE7AF58BA86";

    /// <summary>
    /// Resolved once and reused by every emitted callvirt in EmitIsExpectedCurrently. It binds to
    /// the String overload of IExpectationTester.IsExpectedCurrently.
    /// </summary>
    private static readonly MethodInfo Sm_iExpectationTester_IsExpectedCurrently =
      ReflectionExtensions.GetInstanceMethod(typeof(IExpectationTester), nameof(IExpectationTester.IsExpectedCurrently), new Type[] { typeof(String) });


    /// <summary>
    /// Emit serialize for the current member
    /// </summary>
    /// <param name="a_ctx">Emit context</param>
    public override void EmitSerialize(IEmitSerializeContext a_ctx) {
      // A collection without XmlElementAttribute uses the type manager's sealed collection type;
      // any other member uses SerializedType, and GetElementTypeCT throws if that is null.
      var classType = GetElementTypeCT(a_ctx);
      var elementName = GetElementNameCT(a_ctx);
      EmitSerializeInner(a_ctx, classType, elementName, null);
    }


    /// <summary>
    /// Emit deserialize for the current member
    /// </summary>
    /// <param name="a_ctx">Emit context</param>
    public override void EmitDeserialize(IEmitDeserializeContext a_ctx) {
      var uniqueTesterId = EXPECTATION_TESTER_ID + a_ctx.SerializedMember.Name;
      var deserializeType = GetElementTypeCT(a_ctx);
      var containingClassType = a_ctx.TypeDescriptor.ClassType;
      // The tester is looked up while IL is being emitted, not when the generated code runs.
      // GetTesterFor throws InvalidOperationException if the type descriptor has no entry for this
      // member.
      var tester = DeserializationNamesCache.GetTesterFor(containingClassType, a_ctx.SerializedMember, a_ctx.TypeDescriptor);
      // The generated code cannot embed the tester object directly, so it is parked in the context
      // under the unique key and read back at run time by EmitGetMethodLevelObject.
      a_ctx.StoreMethodLevelObject(uniqueTesterId, tester);

      var expectationTester = a_ctx.ILGenerator.DeclareLocal(typeof(IExpectationTester));
      var currentElementName = a_ctx.ILGenerator.DeclareLocal(typeof(String));
      var reader = a_ctx.ILGenerator.DeclareLocal<XmlBufferedReader>();
      var end = a_ctx.ILGenerator.DefineLabel();
      a_ctx.EmitLoadReader();
      a_ctx.ILGenerator.Emit(OpCodes.Stloc, reader);
      a_ctx.ILGenerator.EmitReturn(reader);
      // Caches the reader's current element name in a local; both while-loops below test this
      // local rather than querying the reader each time.
      a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, currentElementName);
      // Leaves the tester on the evaluation stack; the Stloc that follows moves it into the
      // expectationTester local.
      EmitGetMethodLevelObject(a_ctx, uniqueTesterId);
      // First loop: while the reader is on an XML element whose name this member does not expect,
      // skip that element and refresh the name. For example, with expected names {Items, Item}, an
      // element named Other is skipped, and the loop stops at Item or at a non-element node.
      a_ctx.ILGenerator.Emit(OpCodes.Stloc, expectationTester)
        .EmitWhile(
          () => a_ctx.ILGenerator.EmitAnd(
            () => a_ctx.ILGenerator
              .EmitNot(
                () => EmitIsExpectedCurrently(a_ctx.ILGenerator, expectationTester, currentElementName)
              ),
            () => a_ctx.ILGenerator.EmitIsXmlElement(reader)
          ),
          () => {
            a_ctx.ILGenerator.EmitSkip(reader);
            a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, currentElementName);
          }
        );
      // Second loop: deserialize every consecutive start element whose name is expected for this
      // member, so repeated sibling elements are read one after another. Each branch refreshes
      // currentElementName at its end, which the loop condition needs.
      a_ctx.ILGenerator
        .EmitWhile(
        () => a_ctx.ILGenerator.EmitAnd(
          () => a_ctx.ILGenerator.EmitIsStartElement(reader),
          () => EmitIsExpectedCurrently(a_ctx.ILGenerator, expectationTester, currentElementName)
          ),
          () => {
            // The configuration flag is read during emission, so the generated method contains
            // only one of the two paths.
            if(XmlSerializersConfiguration.OptimizeXml)
              EmitDeserializeNewWay(a_ctx, reader, deserializeType, currentElementName);
            else
              EmitDeserializeOldWay(a_ctx, reader, deserializeType, currentElementName);
          }
        );
      a_ctx.ILGenerator.MarkLabel(end);
    }


    /// <summary>
    /// Treats an element as null when its null attribute equals the string "true". The value is
    /// compared with String.op_Equality, so a missing attribute is simply not equal.
    /// </summary>
    private static void EmitDeserializeNewWay(IEmitDeserializeContext a_ctx, LocalBuilder reader, Type deserializeType, LocalBuilder currentElementName) {
      var isNull = a_ctx.ILGenerator.DeclareLocal(typeof(Boolean));
      a_ctx.ILGenerator.EmitGetNullAttribute(reader)
        .Emit(OpCodes.Ldstr, "true")
        .Emit(OpCodes.Call, ReflectionExtensions.GetStaticMethod(typeof(String), "op_Equality", new Type[]{ typeof(String), typeof(String) }))
        .Emit(OpCodes.Stloc, isNull)
        .EmitIf(() => a_ctx.ILGenerator.Emit(OpCodes.Ldloc, isNull),
          () => {
            a_ctx.ILGenerator.EmitReadStartElement(reader)
              .Emit(OpCodes.Ldnull);
            a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
          }, () => {
            MethodInfo convertFromString;
            // True means the type is read from element text. If the member's serialized type is
            // Nullable<T>, for example int?, the converter and the boxing are switched to that
            // nullable type.
            if (GetConvertFromString(deserializeType, out convertFromString)) {
              var type = a_ctx.TypeMenager.GetSerializedType(a_ctx.SerializedMember, a_ctx.AttributeProvider);
              if (Nullable.GetUnderlyingType(type) != null) {
                deserializeType = type;
                GetConvertFromString(type, out convertFromString);
              }
              a_ctx.ILGenerator.EmitReadStartElement(reader);
              a_ctx.ILGenerator.EmitReadStringElement(reader);
              // With no converter the string read from the element is stored as it is, without
              // conversion or boxing.
              if (convertFromString != null) {
                a_ctx.ILGenerator.Emit(OpCodes.Call, convertFromString);
                a_ctx.EmitBoxIfNeeded(deserializeType);
              }
            } else {
              // Complex content is read by the type's deserialize callback. Any child elements it
              // leaves unread are then skipped, so the end element that follows belongs to this
              // member.
              EmitDeserializeCallback(a_ctx, deserializeType);
              a_ctx.ILGenerator.EmitWhile(() => a_ctx.ILGenerator.EmitIsXmlElement(reader),
                () => {
                  a_ctx.ILGenerator.EmitSkip(reader);
                  a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, currentElementName);
                }
              );
            }
            a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
          }
        );
      a_ctx.ILGenerator.EmitReadEndElement(reader)
        .EmitGetElementName(reader).Emit(OpCodes.Stloc, currentElementName);
    }


    /// <summary>
    /// Unlike the new path, an empty element such as &lt;X/&gt; is taken as null. ReadEndElement
    /// appears only in the non-empty branch, because an empty element has no separate end tag.
    /// </summary>
    private static void EmitDeserializeOldWay(IEmitDeserializeContext a_ctx, LocalBuilder reader, Type deserializeType, LocalBuilder currentElementName) {
      a_ctx.ILGenerator
        .EmitIf(
          () => a_ctx.ILGenerator.EmitIsEmptyElement(reader),
          () => {
            a_ctx.ILGenerator.EmitReadStartElement(reader)
              .Emit(OpCodes.Ldnull);
            a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
          },
          () => {
            MethodInfo convertFromString;
            if (GetConvertFromString(deserializeType, out convertFromString)) {
              var type = a_ctx.TypeMenager.GetSerializedType(a_ctx.SerializedMember, a_ctx.AttributeProvider);
              if (Nullable.GetUnderlyingType(type) != null) {
                deserializeType = type;
                GetConvertFromString(type, out convertFromString);
              }
              a_ctx.ILGenerator.EmitReadStartElement(reader);
              a_ctx.ILGenerator.EmitReadStringElement(reader);
              if (convertFromString != null) {
                a_ctx.ILGenerator.Emit(OpCodes.Call, convertFromString);
                a_ctx.EmitBoxIfNeeded(deserializeType);
              }
            } else {
              EmitDeserializeCallback(a_ctx, deserializeType);
              a_ctx.ILGenerator.EmitWhile(() => a_ctx.ILGenerator.EmitIsXmlElement(reader),
                () => {
                  a_ctx.ILGenerator.EmitSkip(reader);
                  a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, currentElementName);
                }
              );
            }
            a_ctx.EmitSaveToDataBag(a_ctx.SerializedMember.Name);
            a_ctx.ILGenerator.EmitReadEndElement(reader);
          }
        );
      // Refreshes the name after either branch so that the caller's loop condition tests the next
      // sibling.
      a_ctx.ILGenerator.EmitGetElementName(reader).Emit(OpCodes.Stloc, currentElementName);
    }


    /// <summary>
    /// Wskazuje, czy provider obsługuje przekazany serializowany element.
    /// </summary>
    /// <param name="a_serializedMember">Element do zbadania.</param>
    /// <param name="a_serializedType">Typ serializowany.</param>
    /// <param name="a_attributeProvider">Dostawca atrybutów.</param>
    /// <returns>Jeśli <c>true</c> to element obsługiwany jest przez provider.</returns>
    public override bool CanHandle(MemberInfoWrapper a_serializedMember, Type a_serializedType, ICustomAttributeProvider a_attributeProvider) {
      // Only members qualify, and members marked with XmlAttributeAttribute are rejected.
      if (a_serializedMember.IsMember()) {
        if (a_serializedMember.IsDefined(typeof(XmlAttributeAttribute), false))
          return false;
       
        // A member counts as sealed if its declared serialized type is sealed or it carries
        // XmlSealedTypeAttribute.
        var sealto = a_serializedMember.GetSerializedType.IsSealed || a_serializedMember.IsDefined(typeof(XmlSealedTypeAttribute), false);
        // A collection with no XmlElementAttribute is accepted only when sealed; a collection with
        // such attributes is accepted whenever a serialized type is supplied.
        if (a_serializedMember.IsCollection()) {
          return
            a_serializedMember.GetCustomAttributes<XmlElementAttribute>(false).Count() == 0
              ? sealto
              : a_serializedType != null;
        }
        // A non-collection member needs a non-null serialized type that is sealed.
        return a_serializedType != null && a_serializedType.IsSealed;
      }
      return false;
    }


    /// <summary>
    /// Emits call of IsExpectedCurrently on the expectation tester
    /// </summary>
    /// <param name="a_gen">IL generator</param>    
    /// <param name="a_tester">Local holding the expectation tester</param>
    /// <param name="a_elementName">Local holding the current element name</param>
    /// <returns>The IL generator</returns>
    private static FluentILGenerator EmitIsExpectedCurrently(FluentILGenerator a_gen, LocalBuilder a_tester, LocalBuilder a_elementName) {
      // Pushes the tester and then the name, then calls the method virtually, leaving a Boolean on
      // the stack for the EmitWhile and EmitAnd conditions.
      a_gen
        .Emit(OpCodes.Ldloc, a_tester)
        .Emit(OpCodes.Ldloc, a_elementName)
        .Emit(OpCodes.Callvirt, Sm_iExpectationTester_IsExpectedCurrently);
      return a_gen;
    }


    private static void EmitGetMethodLevelObject(IEmitDeserializeContext a_ctx, String a_uniqueId) {
      // The context must be on the stack below the key string for the
      // BaseContext_GetMethodLevelObject call.
      a_ctx.EmitLoadContext();
      a_ctx.ILGenerator.Emit(OpCodes.Ldstr, a_uniqueId)
        .Emit(OpCodes.Call, CommonMethods.BaseContext_GetMethodLevelObject);
    }


    private static Type GetElementTypeCT(IEmitContext a_ctx) {
      return a_ctx.SerializedMember.IsCollection() && !a_ctx.SerializedMember.IsDefined(typeof(XmlElementAttribute), false)
        ? a_ctx.TypeMenager.GetSealedCollectionType(a_ctx.SerializedMember, a_ctx.AttributeProvider)
        : a_ctx.SerializedType != null
          ? a_ctx.SerializedType
          : throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name, "Nie można oreślić typu deserializowanego elementu.");
    }


    /// <summary>
    /// Name resolution order: an XmlElementAttribute matching the serialized type, then one without
    /// a type, then XmlArrayAttribute, then XmlCommaArrayAttribute, and finally the member name.
    /// The array and comma attributes must set ElementName, otherwise SerializationException is
    /// thrown.
    /// </summary>
    private static String GetElementNameCT(IEmitSerializeContext a_ctx) {
      if (a_ctx.AttributeProvider != null) {
        if (a_ctx.SerializedType != null) {
          var attrElement = a_ctx.AttributeProvider.GetXmlElementAttributeByType(a_ctx.SerializedType);
          if (attrElement != null)
            return GetXmlElementName(a_ctx.AttributeProvider, attrElement);
        }
        { //Scoping"
          var attrElement = a_ctx.AttributeProvider.GetXmlElementAttributeByType(null);
          if (attrElement != null)
            return GetXmlElementName(a_ctx.AttributeProvider, attrElement);
        }
        { //Scoping"
          var ar = a_ctx.AttributeProvider.GetCustomAttributes<XmlArrayAttribute>(false).FirstOrDefault();
          if (ar != null) {
            return !String.IsNullOrEmpty(ar.ElementName)
              ? ar.ElementName
              : throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name, "Atrybut XmlArrayAttribute nie ma ustwionej właściwości ElementName");
          }
        }
        { //Scoping"
          var comma = a_ctx.AttributeProvider.GetCustomAttributes<XmlCommaArrayAttribute>(false).FirstOrDefault();
          if (comma != null) {
            return !String.IsNullOrEmpty(comma.ElementName)
              ? comma.ElementName
              : throw new SerializationException(a_ctx.SerializedMember.GetSerializedType, a_ctx.SerializedMember.Name, "Atrybut XmlComaArrayAttribute nie ma ustwionej właściwości ElementName");
          }
        }
      }
      return a_ctx.SerializedMember.Name;
    }


    /// <summary>
    /// An XmlElementAttribute with an empty ElementName falls back to the member's own name, read
    /// by casting the provider to MemberInfoWrapper.
    /// </summary>
    private static String GetXmlElementName(ICustomAttributeProvider a_attributeProvider, XmlElementAttribute a_attrElement) {
      return String.IsNullOrEmpty(a_attrElement.ElementName)
        ? ((MemberInfoWrapper)a_attributeProvider).Name
        : a_attrElement.ElementName;
    }
  }
}
