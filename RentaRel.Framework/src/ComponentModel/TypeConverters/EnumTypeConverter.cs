using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace RentaRel.Framework.ComponentModel.TypeConverters
{
    /// <summary>
    /// Convert an enum value into its description attribute (if it has one) 
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        /// <summary>
        /// a_type must be an enum type; it is stored by EnumConverter and read back through
        /// EnumType.
        /// </summary>
        public EnumTypeConverter(Type a_type)
            : base(a_type)
        {
        }

        /// <summary>
        /// Returns the description (or name if no description exists for an enum type)
        /// </summary>
        /// <param name="a_value">enum value</param>
        /// <returns>string represents description of enum value</returns>
        public static String GetEnumDescription(System.Enum a_value)
        {
            // GetField looks up the member by its ToString() name. A combined flags value or an
            // undefined number has no such field, so GetField returns null.
            FieldInfo field = a_value.GetType().GetField(a_value.ToString());
            if (field == null)
                return a_value.ToString();
            DescriptionAttribute[] descriptions = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (descriptions.Length == 0)
                return a_value.ToString();
            else
                return descriptions[0].Description;
        }

        /// <summary>
        /// Returns the description (or name if no description exists for an enum type)
        /// </summary>
        /// <param name="a_value">Type of enum</param>
        /// <param name="a_name">Name of enum field</param>
        /// <returns>string represents description of enum value</returns>
        public static String GetEnumDescription(Type a_value, String a_name)
        {
            // a_name must be an exact member name of a_value; if there is no such field, GetField
            // returns null.
            DescriptionAttribute[] descriptions = (DescriptionAttribute[])a_value.GetField(a_name).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (descriptions.Length == 0)
                return a_name;
            else
                return descriptions[0].Description;
        }


        /// <summary>
        /// Returns the enum value given the description from the enum type, case insensitive
        /// </summary>
        /// <param name="a_value">type of Enum</param>
        /// <param name="a_description">The description of the enum</param>
        /// <returns>The name of the enum value</returns>
        public static object GetEnumValue(Type a_value, String a_description)
        {
            // GetFields() also returns the enum's instance field that holds its value. It has no
            // description, and a member name never equals its name.
            var fields = a_value.GetFields();
            foreach (var field in fields)
            {
                DescriptionAttribute[] descriptions = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                // The comparison is ordinal and case-sensitive. A description is checked before
                // the name, so the first matching field wins.
                if (descriptions.Length > 0 && descriptions[0].Description == a_description)
                {
                    // The argument to GetValue is ignored for static fields; this returns the
                    // boxed enum value.
                    return field.GetValue(field.Name);
                }
                else if (field.Name == a_description)
                {
                    return field.GetValue(field.Name);
                }
            }
            // When nothing matches, the input string itself is returned instead of an enum value.
            return a_description;
        }

        /// <summary>
        /// Converts the value to the specified type
        /// </summary>
        /// <param name="a_context"></param>
        /// <param name="a_culture"></param>
        /// <param name="a_value"></param>
        /// <param name="a_destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value, Type a_destinationType)
        {
            // Enum values become their description, or their name when there is none.
            if (a_destinationType == typeof(string) && a_value is System.Enum)
            {
                return GetEnumDescription((System.Enum)a_value);
            }
            // A string is taken as a member name and mapped to its description.
            if (a_destinationType == typeof(string) && a_value is string)
            {
                return GetEnumDescription(EnumType, (string)a_value);
            }
            return base.ConvertTo(a_context, a_culture, a_value, a_destinationType);
        }

        /// <summary>
        /// Converts the given value object to the converter's native type.Converts the specified value to the specified type.
        /// </summary>
        /// <param name="a_context"></param>
        /// <param name="a_culture"></param>
        /// <param name="a_value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext a_context, CultureInfo a_culture, object a_value)
        {
            // Strings are mapped back to enum values by description or name, which is the reverse
            // of ConvertTo.
            if (a_value is string)
            {
                return GetEnumValue(EnumType, (string)a_value);
            }
            else if (a_value is Enum)
            {
                // An enum passed in is turned into its description string, not returned as an
                // enum.
                return GetEnumDescription((Enum)a_value);
            }
            return base.ConvertFrom(a_context, a_culture, a_value);
        }

        /// <summary>
        /// Applies a EnumFilterAttribue based filter to a enum converter standard values.
        /// </summary>
        /// <param name="a_context"></param>
        /// <returns>Enum values collection with applied filter</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext a_context)
        {
            // The filter attribute is looked up first on the property being edited, then on any
            // descriptor associated with the instance.
            var attribute = a_context?.PropertyDescriptor?.Attributes[typeof(EnumFilterAttribute)] as EnumFilterAttribute;

            if (attribute == null && a_context != null)
                attribute = (TypeDescriptor.GetAssociation(typeof(PropertyDescriptor), a_context.Instance) as PropertyDescriptor)?.Attributes[typeof(EnumFilterAttribute)] as EnumFilterAttribute;

            // With no filter attribute, every value is listed in the order Enum.GetValues returns
            // them.
            if (attribute == null)
                return new StandardValuesCollection(Enum.GetValues(EnumType));

            List<object> result = new List<object>();

            foreach (var val in Enum.GetValues(EnumType))
            {
                // Values are compared by ToString() name, so aliases that share a number are
                // filtered by whichever name ToString() yields.
                if (attribute != null && attribute.ExcludedValues.Contains(val.ToString()))
                    continue;

                result.Add(val);
            }
         
            return new StandardValuesCollection(result);
        }

    }
}
