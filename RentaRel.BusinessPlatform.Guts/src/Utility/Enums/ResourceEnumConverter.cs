using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Resources;

namespace RentaRel.BusinessPlatform.Guts.Utility.Enums {
  /// <summary>
  /// Shows enum values with the texts of the resource class <typeparamref name="TResource"/>,
  /// stored under the key <c>EnumTypeName_ValueName</c> (e.g. <c>MenuOrientation_Vertical</c>);
  /// a value without a text shows its name. Values named by <see cref="EnumExcludeAttribute"/>
  /// are not offered.
  /// </summary>
  public class ResourceEnumConverter<TResource> : EnumConverter {
    #region Fields

    private static readonly ResourceManager Sm_resourceManager = new ResourceManager(typeof(TResource));

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceEnumConverter{TResource}"/> class.
    /// </summary>
    public ResourceEnumConverter(Type a_type) : base(a_type) { }

    #endregion

    #region Overrides of EnumConverter

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value, Type a_destinationType) {
      if (a_destinationType == typeof(string) && a_value != null && EnumType.IsInstanceOfType(a_value)) {
        return Sm_resourceManager.GetString(EnumType.Name + "_" + a_value, a_culture) ?? a_value.ToString();
      }
      return base.ConvertTo(a_context, a_culture, a_value, a_destinationType);
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value) {
      var text = a_value as string;
      if (text != null) {
        foreach (var value in Enum.GetValues(EnumType)) {
          if ((string)ConvertTo(a_context, a_culture, value, typeof(string)) == text) {
            return value;
          }
        }
      }
      return base.ConvertFrom(a_context, a_culture, a_value);
    }

    /// <inheritdoc />
    public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a_context) {
      var excluded = EnumType.GetCustomAttributes(typeof(EnumExcludeAttribute), false).Cast<EnumExcludeAttribute>().Select(a => a.Name).ToList();
      return new StandardValuesCollection(base.GetStandardValues(a_context).Cast<object>().Where(v => !excluded.Contains(v.ToString())).ToArray());
    }

    #endregion
  }
}
