/*
 * Converts a delimited configuration string to a string array and back, for configuration
 * properties that name this converter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace RentaRel.Framework.Mvc.ConfigurationSections
{
    public class StringArrayTypeConverter : TypeConverter {
        private static readonly char[] CollectionSeparator = new[] { ',', ';', ' ' };
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string);
        }

        /// <summary>
        /// Splits on comma, semicolon and space, drops empty entries, then trims the rest: a, b;;c
        /// gives a, b and c. A null value gives an empty array.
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
            // Joins with a comma only, so a null array becomes an empty string.
            return string.Join(CollectionSeparator[0].ToString(), (string[])value ?? new string[] { });
        }
    }
}
