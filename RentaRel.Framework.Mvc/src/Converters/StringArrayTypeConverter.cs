/*
 * Converts a delimited configuration string to a string array and back, behaving exactly like the
 * converter in ConfigurationSections.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RentaRel.Framework.Mvc.Converters
{
    public class StringArrayTypeConverter : TypeConverter {
        private static readonly char[] CollectionSeparator = new[] { ',', ';', ' ' };
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Splits on comma, semicolon and space, drops empty entries and trims the rest: x;y,,z
        /// gives x, y and z. A null value gives an empty array.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            var str = (string)value;
            return str?.Split(CollectionSeparator, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => x.Trim())
                    .ToArray()
                ?? new string[] { };
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return destinationType == typeof(string[]);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            // Joins with a comma only, so a null array yields an empty string.
            return string.Join(CollectionSeparator[0].ToString(), (string[])value ?? new string[] { });
        }
    }
}
