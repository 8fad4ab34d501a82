using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using RentaRel.archITekt.Core.Integrity;
using RentaRel.BusinessPlatform.Common.Validation;

namespace RentaRel.BusinessPlatform.Common {
  /// <summary>
  /// Checks definitions against the <see cref="ValidatorAttribute">rules</see> on their properties.
  /// </summary>
  public static class ValidationExtensions {
    #region Methods

    /// <summary>
    /// Checks the stored properties (read-write, not <see cref="XmlIgnoreAttribute"/>) of a
    /// definition and of everything it holds, adding an error for each broken rule.
    /// </summary>
    /// <returns>The integrity check given, with the errors added.</returns>
    public static IntegrityCheck Validate(this object a_definition, IntegrityCheck a_integrity) {
      Validate(a_definition, a_integrity, new ObjectIDGenerator());
      return a_integrity;
    }

    private static void Validate(object a_object, IntegrityCheck a_integrity, ObjectIDGenerator a_visited) {
      bool firstTime;
      if (a_object == null || a_object is string || a_object.GetType().IsValueType) {
        return;
      }
      a_visited.GetId(a_object, out firstTime);
      if (!firstTime) {
        return;
      }

      var items = a_object as IEnumerable;
      if (items != null) {
        foreach (var item in items) {
          Validate(item, a_integrity, a_visited);
        }
        return;
      }

      var properties = a_object.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                               .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !p.IsDefined(typeof(XmlIgnoreAttribute), true));
      foreach (var property in properties) {
        var value = property.GetValue(a_object);
        foreach (var validator in property.GetCustomAttributes<ValidatorAttribute>(true)) {
          var error = validator.Validate(value, property.Name);
          if (error != null) {
            a_integrity.Add(new IntegrityCheckItem(error, IntegrityCheckStatus.Error));
          }
        }
        Validate(value, a_integrity, a_visited);
      }
    }

    #endregion
  }
}
