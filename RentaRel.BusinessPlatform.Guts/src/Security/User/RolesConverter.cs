using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RentaRel.BusinessPlatform.Guts.Security.User {
  /// <summary>
  /// Shows a list of role names as one text, the names separated by commas
  /// (<c>Admin, Clerk</c>), and reads it back.
  /// </summary>
  public class RolesConverter : TypeConverter {
    /// <inheritdoc />
    public override bool CanConvertFrom(ITypeDescriptorContext a_context, Type a_sourceType) {
      return a_sourceType == typeof(string) || base.CanConvertFrom(a_context, a_sourceType);
    }

    /// <inheritdoc />
    public override object ConvertFrom(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value) {
      var text = a_value as string;
      if (text != null) {
        return text.Split(',').Select(r => r.Trim()).Where(r => r.Length > 0).ToArray();
      }
      return base.ConvertFrom(a_context, a_culture, a_value);
    }

    /// <inheritdoc />
    public override object ConvertTo(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value, Type a_destinationType) {
      var roles = a_value as string[];
      if (a_destinationType == typeof(string) && roles != null) {
        return string.Join(", ", roles);
      }
      return base.ConvertTo(a_context, a_culture, a_value, a_destinationType);
    }
  }
}
