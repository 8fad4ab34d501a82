using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.BusinessPlatform.Lists.Filters {
  /// <summary>
  /// The definition (flavour) of an object of a list's configuration; its subclass tells which object is built.
  /// </summary>
  [Serializable]
  public abstract class BySubclassFlavour {
    /// <summary>
    /// Gets or sets the id of the filter group the object is shown in.
    /// </summary>
    public Guid GroupId { get; set; }

    /// <summary>
    /// Gets or sets the id of the object's definition.
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    /// Gets or sets the configuration the object was read from.
    /// </summary>
    [System.Xml.Serialization.XmlIgnore]
    public Strategies.Config ParentConfigStrategy { get; set; }
  }

  /// <summary>
  /// The objects built from a configuration's flavours, in their order; locked once the configuration is read.
  /// </summary>
  public class FlavouredObjectCollection<TObject, TFlavour> {
    private readonly List<TObject> m_objects = new List<TObject>();

    public bool IsLocked { get; private set; }

    /// <summary>
    /// Gets the objects in the order they were added.
    /// </summary>
    public List<TObject> SortedList => m_objects.ToList();

    public void Add(TObject a_object) {
      if (IsLocked)
        throw new InvalidOperationException("The collection is locked.");
      m_objects.Add(a_object);
    }

    public void Lock() {
      IsLocked = true;
    }
  }




  /// <summary>
  /// How a text filter adds wildcards to what is typed.
  /// </summary>
  public enum WildcardSearchMode {
    Disabled,
    NoWildcards,
    Starts,
    End,
    Contains
  }


  /// <summary>
  /// The kind of REGON number: 9 digits (territorial unit), 14 digits (local unit), 14 digits ending in zeros.
  /// </summary>
  public enum RegonFieldType {
    TeryterialUnit,
    ActivityIdentify,
    NonRemodeled
  }

  /// <summary>
  /// What a filter's typed text is converted to: the .NET type named by the configuration.
  /// </summary>
  public class TypeBasedCreationArgs {
    public TypeBasedCreationArgs(string a_inputType) {
      InputType = a_inputType;
    }

    public TypeBasedCreationArgs(StandardFields.InputType a_inputType, int a_minimumLength, int a_maximumLength, bool a_wildcards)
      : this(a_inputType == StandardFields.InputType.Decimal ? typeof(decimal).FullName : a_inputType == StandardFields.InputType.Integer ? typeof(int).FullName : null) {
    }

    public string InputType { get; }
  }

  /// <summary>
  /// The type of a filter's input and its conversion.
  /// </summary>
  public class InputTypeDef {
    private Type m_type;

    private InputTypeDef(Type a_type) {
      m_type = a_type;
    }

    public static InputTypeDef Create(TypeBasedCreationArgs a_args) {
      return new InputTypeDef(string.IsNullOrEmpty(a_args.InputType) ? typeof(string) : Type.GetType(a_args.InputType, true));
    }

    /// <summary>
    /// Takes the type of another input type definition.
    /// </summary>
    public void Specify(InputTypeDef a_other) {
      m_type = a_other.m_type;
    }

    /// <summary>
    /// Converts typed text to the input type.
    /// </summary>
    public object ConvertValue(string a_input) {
      return a_input == null || m_type == typeof(string) ? a_input : Convert.ChangeType(a_input, m_type, System.Globalization.CultureInfo.CurrentCulture);
    }
  }
}

namespace RentaRel.BusinessPlatform.Lists {
  /// <summary>
  /// A filter's value as the list's parameters give it.
  /// </summary>
  [System.Serializable]
  public class Filter {
    public object Value { get; set; }

    /// <summary>
    /// Gets or sets the comparison the value is filtered with, for filters that let it be chosen.
    /// </summary>
    public QueryAbstraction.Restrict.OP Operator { get; set; }
  }
}

namespace RentaRel.BusinessPlatform.Lists.Filters.StandardFields {
  /// <summary>
  /// The default value of a filter; two values stand for "the column is empty" and "the column is not empty".
  /// </summary>
  [System.Serializable]
  public class FilterDefaultValue {
    public const string IS_NULL_DEFAULT_VALUE = "IS_NULL_DEFAULT_VALUE";
    public const string IS_NOT_NULL_DEFAULT_VALUE = "IS_NOT_NULL_DEFAULT_VALUE";

    public string Value { get; set; }

    public static bool IsNullOrNotNull(string a_value) {
      return a_value == IS_NULL_DEFAULT_VALUE || a_value == IS_NOT_NULL_DEFAULT_VALUE;
    }
  }
  /// <summary>
  /// When a filter applies itself without being shown.
  /// </summary>
  public enum FilterAutoRunStates {
    Off,
    Active,
    AutoRun,
    NEVER = Off,
    AUTO = AutoRun
  }
  /// <summary>
  /// The dash layout of a NIP number: 3-2-2-3 (ordinary) or 3-3-2-2 (special).
  /// </summary>
  public enum NipFieldType {
    None,
    PhisicalSubject,
    LawSubject,
    OrdinaryNip,
    SpecialNip
  }
}
