namespace RentaRel.Framework.Serialization.PlugIns.Xml {
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Xml.Serialization;

  using RentaRel.Framework.Serialization.Common;

  /// <summary>
  /// Cache which stores expected xml element names on deserialization
  /// </summary>
  public sealed class XmlElementNamesCacheForDeserialization {
    /// <summary>
    /// Holds two sets built once per member: the names the member accepts itself, and the names
    /// accepted by the members after it.
    /// </summary>
    private sealed class ElementNameInfo: IExpectationTester {
      private readonly HashSet<String> m_furtherExpectedNames;
      private readonly HashSet<String> m_currentlyExpectedNames;

      public ElementNameInfo(HashSet<String> a_furtherExpetcedNames, HashSet<String> a_currentlyExpectedNames) {
        this.m_furtherExpectedNames = a_furtherExpetcedNames;
        this.m_currentlyExpectedNames = a_currentlyExpectedNames;
      }


      public bool IsExpectedCurrently(String a_elementName) {
        return this.m_currentlyExpectedNames.Contains(a_elementName);
      }


      public bool IsExpectedFurther(String a_elementName) {
        return this.m_furtherExpectedNames.Contains(a_elementName);
      }
    }

    
    /// <summary>
    /// Wszystkie typy deserializowane.
    /// </summary>
    private readonly ConcurrentDictionary<Type, Dictionary<MemberInfoWrapper, ElementNameInfo>> m_cache = new ConcurrentDictionary<Type, Dictionary<MemberInfoWrapper, ElementNameInfo>>();


    /// <summary>
    /// Checks if name will be expected on the collection "tail"
    /// </summary>
    /// <param name="a_elementName">Name to check</param>
    /// <param name="a_deserializedType">CLR type deserialized (CLR class owner of the collection)</param>
    /// <param name="a_currentMember">Current collection member descriptor</param>
    /// <param name="a_deserializedClass">Class descriptor of the class which we are currently deserialized</param>
    /// <returns>True if name is expected in the tail of the collection</returns>
    public Boolean IsNameExpectedFurther(String a_elementName, Type a_deserializedType, MemberDescriptor a_currentMember, ClassDescriptor a_deserializedClass) {
      // Throws KeyNotFoundException when the member is not in the type's cache, unlike
      // GetTesterFor, which raises InvalidOperationException.
      return GetByType(a_deserializedType, a_deserializedClass)[a_currentMember.MemberInfoWrapper].IsExpectedFurther(a_elementName);
    }


    /// <summary>
    /// Checks if name will be expected on the collection "head"
    /// </summary>
    /// <param name="a_elementName">Name to check</param>
    /// <param name="a_deserializedType">CLR type deserialized (CLR class owner of the collection)</param>
    /// <param name="a_currentMember">Current collection member descriptor</param>
    /// <param name="a_deserializedClass">Class descriptor of the class which we are currently deserialized</param>
    /// <returns>True if name is expected on the head of the collection</returns>
    public Boolean IsNameExpectedCurrently(String a_elementName, Type a_deserializedType, MemberDescriptor a_currentMember, ClassDescriptor a_deserializedClass) {
      return GetByType(a_deserializedType, a_deserializedClass)[a_currentMember.MemberInfoWrapper].IsExpectedCurrently(a_elementName);
    }


    /// <summary>
    /// Gets the spefied <paramref name="a_currentMember"/> expectation tester
    /// </summary>
    /// <param name="a_deserializedType">CLR type deserializing (the owner type for the collection)</param>
    /// <param name="a_currentMember">Member to get the specified expectation tester</param>
    /// <param name="a_deserializedClass">>Class descriptor of the class which we are currently deserialized</param>
    /// <returns>The expectation tester</returns>
    public IExpectationTester GetTesterFor(Type a_deserializedType, MemberInfoWrapper a_currentMember, ClassDescriptor a_deserializedClass) {
      ElementNameInfo info;
      if (GetByType(a_deserializedType, a_deserializedClass).TryGetValue(a_currentMember, out info)) {
        return info;
      }
      throw new InvalidOperationException($"Nie znaleziono informacji o memberze: {a_currentMember.Name}");
    }


    private Dictionary<MemberInfoWrapper, ElementNameInfo> GetByType(Type a_deserializedType, ClassDescriptor a_deserializedClass) {
      // Only the first ClassDescriptor seen for a type is used to fill the cache. Later calls with
      // a different descriptor for the same type get the cached names. Under a race GetOrAdd may
      // run the factory more than once, but only one result is stored.
      return this.m_cache.GetOrAdd(
        a_deserializedType,
        type => {
          return FindExpectedNames(a_deserializedClass);
        }
      );

    }


    /// <summary>
    /// Walks members in reverse declaration order, so each member's "further" set holds the names
    /// of every member declared after it. With members A, B, C, C gets an empty further set, B gets
    /// C's names, and A gets the names of both B and C.
    /// </summary>
    private static Dictionary<MemberInfoWrapper, ElementNameInfo> FindExpectedNames(ClassDescriptor a_classDescriptor) {
      // Keys are compared with CacheValueComparer, so lookups by another MemberInfoWrapper
      // instance for the same member find this entry.
      var dict = new Dictionary<MemberInfoWrapper, ElementNameInfo>(new CacheValueComparer());
      var tailExpectedNames = new HashSet<String>();
      foreach (var member in a_classDescriptor.Reverse()) {
        // The snapshot is taken before this member's own names are added, so a member's further
        // set never includes its own names unless a later member also declares them.
        var cachedTailNames = new HashSet<String>(tailExpectedNames);
        var currentNames = new HashSet<String>();
        foreach (var name in GetExpectedElementNames(member.MemberInfoWrapper, member.MemberInfoWrapper)) {
          currentNames.Add(name);
          tailExpectedNames.Add(name);
        }
        // If two descriptors share a MemberInfoWrapper key, the earlier-declared one overwrites
        // the entry, because the walk runs in reverse.
        dict[member.MemberInfoWrapper] = new ElementNameInfo(cachedTailNames, currentNames);
      }
      return dict;
    }


    /// <summary>
    /// The member's own name is always yielded first. A null ElementName from the comma or array
    /// attribute is still yielded, while empty XmlElement names are skipped. Duplicates are
    /// harmless because the callers add the names to sets.
    /// </summary>
    private static IEnumerable<String> GetExpectedElementNames(MemberInfoWrapper a_serializedMember, ICustomAttributeProvider a_attributeProvider) {
      var elements = a_attributeProvider.GetCustomAttributes<XmlElementAttribute>(false);
      yield return a_serializedMember.Name;
      var comma = a_attributeProvider.GetCustomAttributes<XmlCommaArrayAttribute>(false).FirstOrDefault();
      if (comma != null)
        yield return comma.ElementName;
      var arr = a_attributeProvider.GetCustomAttributes<XmlArrayAttribute>(false).FirstOrDefault();
      if (arr != null) {
        yield return arr.ElementName;
      }
      foreach (var element in elements) {
        if (!String.IsNullOrEmpty(element.ElementName)) {
          yield return element.ElementName;
        }
      }
    }


  }
}
