using System;
using System.Collections.Generic;

namespace RentaRel.BusinessPlatform.Guts.ModularFilter {
  /// <summary>
  /// A type the configuration of a modular filter (a list) may hold, under its name: the type, for a filter field
  /// also the field type its flavour makes, and the kind of configuration entry it is written as.
  /// </summary>
  public class TypeReference {
    public enum ReferencedTypeKind { ConfigurationSection, ConfigurationElement, SqlConfigurationSection }

    public TypeReference(string a_name, Type a_type, ReferencedTypeKind a_kind) : this(a_name, a_type, null, a_kind) { }

    public TypeReference(string a_name, Type a_type, Type a_createdType, ReferencedTypeKind a_kind) {
      Name = a_name;
      Type = a_type;
      CreatedType = a_createdType;
      Kind = a_kind;
    }

    public string Name { get; }
    public Type Type { get; }
    public Type CreatedType { get; }
    public ReferencedTypeKind Kind { get; }
  }

  /// <summary>
  /// The types a modular filter's configuration may hold, in template order, under a common name prefix.
  /// </summary>
  public class TypeReferenceCollection : List<TypeReference> {
    public TypeReferenceCollection(string a_prefix, IEnumerable<TypeReference> a_references) : base(a_references) {
      Prefix = a_prefix;
    }

    public string Prefix { get; }
  }
}
